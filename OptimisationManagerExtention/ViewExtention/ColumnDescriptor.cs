namespace OptimisationManagerExtention.ViewExtention
{
    /// <summary>
    /// One column of a results table: its header and the name of the data column it shows.
    /// </summary>
    class ColumnDescriptor
    {
        public string HeaderText { get; set; }
        public string DisplayMember { get; set; }
    }
}
