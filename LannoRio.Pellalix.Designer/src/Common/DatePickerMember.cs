namespace LannoRio.Pellalix.Designer.Common
{
    /// <summary>
    /// One DatePicker placeholder a query can use; DatePickerMemberHelper lists them.
    /// </summary>
    public class DatePickerMember
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Expression { get; set; }
        public string Description { get; set; }
        public string DefaultMember { get; set; }
        /// <summary>
        /// True for a set of members, false for a single member.
        /// </summary>
        public bool IsSet { get; set; }
    }
}
