namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// What an item is known by (its path, or its id).
    /// </summary>
    public class Identity<T>
    {
        public T Value { get; }

        public Identity(T value)
        {
            Value = value;
        }

        public override string ToString() => Value?.ToString();
    }
}
