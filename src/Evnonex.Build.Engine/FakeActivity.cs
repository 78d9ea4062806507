/*
 * Workflow activity that reads its Text argument and discards the value; the BuildActivity
 * attribute with HostEnvironmentOption.All lets any build host load it.
 */
using System.Activities;
using Microsoft.TeamFoundation.Build.Client;

namespace Evnonex.Build.Engine
{
    [BuildActivity(HostEnvironmentOption.All)]
    public sealed class FakeActivity : CodeActivity
    {
        /// <summary>
        /// Gets/sets the test string.
        /// </summary>
        public InArgument<string> Text { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            context.GetValue(this.Text);
        }
    }
}
