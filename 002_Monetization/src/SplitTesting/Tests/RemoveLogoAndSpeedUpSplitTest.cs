/*
 * Split test key type whose Disabled and Enabled groups are single instances compared by
 * reference.
 */
namespace SplitTesting.Tests
{
    public class RemoveLogoAndSpeedUpSplitTest
    {
        public static class Groups
        {
            public static readonly SplitTestGroup Disabled = new SplitTestGroup("Disabled");
            public static readonly SplitTestGroup Enabled = new SplitTestGroup("Enabled");
        }
    }
}
