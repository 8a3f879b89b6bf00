namespace OptimisationManagerExtention.Model.FileReaders
{
    abstract class SetFileManagerCreator
    {
        public abstract SetFileManager Create(string pathToFile, bool createIfNotExists);
    }
    class MainSetFileManagerCreator : SetFileManagerCreator
    {
        public override SetFileManager Create(string pathToFile, bool createIfNotExists)
            => new SetFileManager(pathToFile, createIfNotExists);
    }
    /// <summary>
    /// One strategy parameter. The name is fixed when the item is created; values stay as text
    /// exactly as read or entered, and IsOptimize defaults to false.
    /// </summary>
    class ParamsItem
    {
        /// <summary>Название параметра</summary>
        public string Variable { get; } // неизменяемое значение

        public ParamsItem(string Name) => Variable = Name;
        public bool IsOptimize { get; set; } = false;
        public string Value { get; set; }
        public string Start { get; set; }
        public string Step { get; set; }
        public string Stop { get; set; }
    }
}
