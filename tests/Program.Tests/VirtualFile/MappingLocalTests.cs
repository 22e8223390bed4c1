using System;
using System.IO;
using System.Threading.Tasks;
using VirtualFile.Windows;
using VirtualFile.Windows.FileSystem;
using VirtualFile.Windows.Local;
using Xunit;

namespace Program.Tests.VirtualFile
{
    public class MappingLocalTests : IDisposable
    {
        /// <summary>
        /// A unique folder per instance keeps parallel tests apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "vf-map-" + Guid.NewGuid().ToString("N"));
        private readonly string store;
        private readonly MappingLocal mapping;

        public MappingLocalTests()
        {
            store = Path.Combine(dir, "Store");
            Directory.CreateDirectory(store);
            // Only Store exists on disk; the User path is passed but never created here.
            mapping = new MappingLocal(null, Path.Combine(dir, "User"), store);
        }

        public void Dispose() => Directory.Delete(dir, true);

        private static readonly char S = Path.DirectorySeparatorChar;

        [Fact]
        public void MapPath_and_ReverseMapPath_go_both_ways()
        {
            // Virtual paths are rooted with "/" and map to native separators under the store, e.g.
            // "/a/b.txt" becomes Store, a, b.txt joined by the platform separator.
            var remote = mapping.MapPath("/a/b.txt");
            Assert.Equal(store + S + "a" + S + "b.txt", remote);
            Assert.Equal("/a/b.txt", mapping.ReverseMapPath(remote));
        }

        [Fact]
        public void ReverseMapPath_rejects_a_sibling_folder_sharing_the_root_prefix()
        {
            // "Store2" begins with the store path as a string but lies outside it. A bare prefix
            // match would accept it, so the mapping must require a separator after the root.
            Assert.Null(mapping.ReverseMapPath(store + "2" + S + "x.txt"));
        }

        [Fact]
        public void IsModified_compares_size_and_write_time()
        {
            var a = Path.Combine(dir, "a.txt");
            var b = Path.Combine(dir, "b.txt");
            File.WriteAllText(a, "same");
            File.WriteAllText(b, "same");
            // Both files get one fixed write time, so only the changes made below differ.
            var t = new DateTime(2020, 1, 2, 3, 4, 5);
            File.SetLastWriteTime(a, t);
            File.SetLastWriteTime(b, t);
            Assert.False(MappingLocal.IsModified(a, b));

            // A one-second gap in write time alone counts as modified.
            File.SetLastWriteTime(b, t.AddSeconds(1));
            Assert.True(MappingLocal.IsModified(a, b));

            // Rewriting resets the write time, so it is set back to isolate the size difference.
            File.WriteAllText(b, "longer");
            File.SetLastWriteTime(b, t);
            Assert.True(MappingLocal.IsModified(a, b));

            // A missing second file counts as modified.
            Assert.True(MappingLocal.IsModified(a, Path.Combine(dir, "missing.txt")));
        }

        [Fact]
        public async Task IsModifiedAsync_reports_a_file_replaced_by_a_folder()
        {
            var user = Path.Combine(dir, "item");
            Directory.CreateDirectory(user);
            var remote = Path.Combine(store, "item");
            File.WriteAllText(remote, "x");
            var meta = await mapping.ReverseMapItemAsync(remote);
            // A folder on the user side against a file in the store is reported as modified even
            // though the names match.
            Assert.True(await mapping.IsModifiedAsync(user, meta, null));
        }

        [Fact]
        public async Task ReverseMapItemAsync_turns_a_stored_file_into_placeholder_metadata()
        {
            var remote = Path.Combine(store, "doc.txt");
            File.WriteAllText(remote, "12345");
            var meta = await mapping.ReverseMapItemAsync(remote);

            Assert.Equal("doc.txt", meta.FileNameRelative);
            Assert.Equal(5, meta.Fmtdata.FileSize);
            Assert.False(meta.Fmtdata.FileAttributes.HasFlag(FileAttributes.Directory));
            // GetLastWriteTime returns local time, so the metadata must hold local time too.
            Assert.Equal(File.GetLastWriteTime(remote), meta.Fmtdata.LastWriteTime);
            Assert.NotEmpty(meta.ItemId);
        }

        [Fact]
        public async Task ReverseMapItemAsync_describes_a_missing_item_as_an_empty_archive_file()
        {
            var meta = await mapping.ReverseMapItemAsync(Path.Combine(store, "gone.bin"));

            Assert.Equal("gone.bin", meta.FileNameRelative);
            Assert.Equal(0, meta.Fmtdata.FileSize);
            Assert.Equal(FileAttributes.Archive, meta.Fmtdata.FileAttributes);
            // A missing item still gets metadata, with zero size, Archive only and a fixed write
            // time, instead of failing.
            Assert.Equal(new DateTime(2011, 1, 7), meta.Fmtdata.LastWriteTime);
        }
    }
}
