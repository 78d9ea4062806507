/*
 * Exception type the build engine throws, for example when an external tool exits with a nonzero
 * code or a file cannot be handled; the protected constructor rebuilds it during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Evnonex.Build.Engine
{
    /// <summary>
    /// Exception class for the build engine.
    /// </summary>
    [Serializable]
    public class EngineException : Exception
    {
        #region Constructors

        public EngineException()
        { }

        public EngineException(string message)
            : base(message)
        { }

        public EngineException(string message, Exception inner)
            : base(message, inner)
        { }

        protected EngineException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #endregion
    }
}
