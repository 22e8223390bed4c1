namespace VirtualFile.Windows.Remote
{
    public static class PathOperations
    {
        /// <summary>
        /// A name under a path of the remote root: ("/a", "b") and ("/a/", "b") give "/a/b", ("", "b") gives "/b".
        /// </summary>
        public static string CombinePaths(string path, string name) => (path ?? "").TrimEnd('/') + "/" + name.TrimStart('/');
    }
}
