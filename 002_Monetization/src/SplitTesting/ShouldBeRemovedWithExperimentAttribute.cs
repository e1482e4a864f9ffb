using System;

namespace SplitTesting
{
    /// <summary>
    /// Marks code that goes away when the given split test ends.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShouldBeRemovedWithExperimentAttribute : Attribute
    {
        public ShouldBeRemovedWithExperimentAttribute(Type splitTestType)
        {
            SplitTestType = splitTestType;
        }

        public Type SplitTestType { get; }
    }
}
