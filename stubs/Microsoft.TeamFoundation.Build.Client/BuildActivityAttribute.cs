// Stand-in for Team Foundation Build's client library (a build server that commands build agents,
// not served on NuGet here). It holds only what FakeActivity names: the attribute that marks a
// workflow activity for the build hosts, and the host option it takes.
using System;

namespace Microsoft.TeamFoundation.Build.Client
{
    /// <summary>
    /// The build hosts on which an activity may run.
    /// </summary>
    public enum HostEnvironmentOption
    {
        All
    }

    /// <summary>
    /// Marks a class as a build activity for the given hosts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class BuildActivityAttribute : Attribute
    {
        public BuildActivityAttribute(HostEnvironmentOption hostEnvironmentOption)
        {
            HostEnvironmentOption = hostEnvironmentOption;
        }

        public HostEnvironmentOption HostEnvironmentOption { get; private set; }
    }
}
