namespace SplitTesting
{
    /// <summary>
    /// One group of a split test. Each group is a single instance, so groups compare by reference.
    /// </summary>
    public class SplitTestGroup
    {
        public SplitTestGroup(string groupName)
        {
            GroupName = groupName;
        }

        public string GroupName { get; }

        public override string ToString()
        {
            return GroupName;
        }
    }
}
