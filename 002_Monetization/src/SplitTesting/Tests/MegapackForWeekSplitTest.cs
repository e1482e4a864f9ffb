/*
 * Split test type used as a key in SplitTests, with three groups that each exist once and are
 * compared by reference.
 */
namespace SplitTesting.Tests
{
    public class MegapackForWeekSplitTest
    {
        public static class Groups
        {
            public static readonly SplitTestGroup Disabled = new SplitTestGroup("Disabled");
            public static readonly SplitTestGroup Week = new SplitTestGroup("Week");
            public static readonly SplitTestGroup Trial = new SplitTestGroup("Trial");
        }
    }
}
