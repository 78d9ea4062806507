/*
 * Checks that a property built on ViewModelBase's GetValue and SetValue raises PropertyChanged
 * once, with its name, for a new value, and not at all when the same value is set again.
 */
using System.Collections.Generic;
using Evnonex.Base.MVVM;
using Xunit;

namespace Evnonex.Tests
{
    public class ViewModelBaseTests
    {
        private class Model : ViewModelBase
        {
            public string Name
            {
                get { return GetValue(() => Name); }
                set { SetValue(() => Name, value); }
            }
        }

        [Fact]
        public void SetRaisesOnceForANewValueAndNeverForAnEqualOne()
        {
            var model = new Model();
            var raised = new List<string>();
            model.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            model.Name = "patch";
            Assert.Equal(new[] { "Name" }, raised);
            Assert.Equal("patch", model.Name);

            model.Name = "patch";
            // Still one entry: setting an equal value raised nothing.
            Assert.Single(raised);
        }
    }
}
