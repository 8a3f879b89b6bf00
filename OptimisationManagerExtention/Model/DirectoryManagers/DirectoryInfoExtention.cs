using System.IO;

namespace OptimisationManagerExtention.Model.DirectoryManagers
{
    static class DirectoryInfoExtention
    {
        /// <summary>
        /// Возвращает подкаталог
        /// </summary>
        /// <param name="Name">Имя подкаталога</param>
        /// <returns>Ссылка на сам подкаталог. 
        /// Если подкаталог не найден, то возвращает null</returns>
        public static DirectoryInfo GetDirectory(this DirectoryInfo directory, string Name, bool createIfNotExists=false)
        {
            DirectoryInfo result = new DirectoryInfo(Path.Combine(directory.FullName, Name));
            if (!result.Exists)
            {
                if (createIfNotExists) result.Create();
                else return null;
            }
            return result;
        }
    }
}
