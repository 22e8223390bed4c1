using System;
using System.IO;
using System.Threading.Tasks;
using VirtualFile.Interface.File;
using VirtualFile.Windows;
using VirtualFile.Windows.Local;
using VirtualFile.Windows.Placeholder;
using Xunit;
using static Vanara.PInvoke.CldApi;

namespace Program.Tests.VirtualFile
{
    public class ServerNotificationsTests : IDisposable
    {
        /// <summary>
        /// A unique root per instance keeps parallel tests apart.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "vf-srv-" + Guid.NewGuid().ToString("N"));

        public ServerNotificationsTests() => Directory.CreateDirectory(root);

        public void Dispose() => Directory.Delete(root, true);

        [Fact]
        public async Task CreateAsync_makes_placeholders_and_UpdateAsync_accepts_only_the_next_usn()
        {
            var items = new IFileSystemItemMetadata[]
            {
                new FileSystemItemMetadata { Name = "a.txt", Attributes = FileAttributes.Archive, Usn = 3 },
                new FileSystemItemMetadata { Name = "b.txt", Attributes = FileAttributes.Archive, Usn = 7 },
                new FileSystemItemMetadata { Name = "sub", Attributes = FileAttributes.Directory, Usn = 9 }
            };

            // The result is 7, from b.txt; the folder's USN 9 is not returned.
            var usn = await new ServerNotifications(root).CreateAsync(items);

            Assert.Equal(7u, usn);
            Assert.True(File.Exists(Path.Combine(root, "a.txt")));
            Assert.True(Directory.Exists(Path.Combine(root, "sub")));
            Assert.True(PlaceholderStore.ContainsKey(Path.Combine(root, "a.txt")), "placeholder");
            // The USN is stored as a property on the placeholder file itself.
            Assert.Equal(7u, new PlaceholderItem(Path.Combine(root, "b.txt"))[PlaceholderFile.UsnPropertyName]);

            // UpdateAsync accepts only the USN directly after the stored 7.
            var next = new FileSystemItemMetadata { Name = "b.txt", Usn = 8 };
            Assert.True(await new ServerNotifications(root).UpdateAsync(next));
            var skipped = new FileSystemItemMetadata { Name = "b.txt", Usn = 9 };
            Assert.False(await new ServerNotifications(root).UpdateAsync(skipped));
            // A rejected update overwrites the caller's Usn with 7, so the passed metadata does
            // not stay unchanged.
            Assert.Equal(7u, skipped.Usn);
        }

        [Fact]
        public async Task MoveToAsync_moves_the_file()
        {
            var from = Path.Combine(root, "old.txt");
            File.WriteAllText(from, "x");
            var to = Path.Combine(root, "new.txt");

            // The instance is built on the source path, and the target is passed to MoveToAsync.
            Assert.True(await new ServerNotifications(from).MoveToAsync(to));

            Assert.False(File.Exists(from));
            Assert.Equal("x", File.ReadAllText(to));
        }
    }
}
