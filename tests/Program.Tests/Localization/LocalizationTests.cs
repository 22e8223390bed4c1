using System;
using System.IO;
using Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests.Localization
{
    // LocalizerManager is a process-wide singleton: every test here runs in this one class, in turn.
    public class LocalizationTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own empty folder
        /// under the temp path.
        /// </summary>
        private readonly string temp = Path.Combine(Path.GetTempPath(), "loc-" + Guid.NewGuid().ToString("N"));

        public LocalizationTests()
        {
            // The singleton keeps the language from the previous test; clearing it makes Init read
            // the language from info.setting.
            LocalizerManager.Instance.CurrentLanguage = null;
        }

        public void Dispose()
        {
            // Deletes recursively, because every test writes nested folders.
            if (Directory.Exists(temp)) Directory.Delete(temp, true);
        }

        private string Put(string relative, string text)
        {
            var path = Path.Combine(temp, relative);
            // Creates the parent folders first, so relative paths such as "packA/ui/logo.png" can
            // be written in one call.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private string MakeConfig()
        {
            // The spaces around '=' must still give "French", as the first test asserts.
            Put("Config/info.setting", "Version=3\nLanguage = French\n");
            Put("Config/info.language.French.setting", "");
            Put("Config/info.language.English.setting", "");
            Put("Config/French/info.setting", "Language=French");
            Put("Config/packA/mode.resource.setting", "Version=1\nFilePrefix=txt");
            Put("Config/packA/txt.French.po", "msgid \"\"\nmsgstr \"Language: fr\\n\"\n\n# titre\nmsgid \"L00001\"\nmsgstr \"Bonjour\"\n\nmsgid \"FMT\"\nmsgstr \"{0} fichiers\"\n");
            Put("Config/packA/txt.English.po", "msgid \"L00001\"\nmsgstr \"Hello\"\n");
            Put("Config/packA/ui/logo.png", "a");
            // The "_UNSET" folder holds a fallback image that packA returns when its own ui folder
            // does not have it.
            Put("Config/packA_UNSET/ui/back.png", "b");
            Put("Config/SuperBrowser/res.French.po", "msgid \"SuperBrowser\"\nmsgstr \"Navigateur\"\n");
            Put("Config/SuperBrowser/ui/icon.png", "c");
            // This folder has a .po file but no ui folder, so Init does not load it as a pack.
            Put("Config/noui/res.French.po", "msgid \"K\"\nmsgstr \"sans ui\"\n");
            return Path.Combine(temp, "Config");
        }

        [Fact]
        public void Init_LoadsPacksWithUi_LanguageFromInfoSetting()
        {
            var m = LocalizerManager.Instance;
            m.Init(MakeConfig());

            Assert.Equal("French", m.CurrentLanguage);
            var pack = m.GetResourcePack("packA");
            Assert.Equal("1", pack.Configuration.Version);
            // A folder without ui is not a pack, so looking it up gives null.
            Assert.Null(m.GetResourcePack("noui"));
            Assert.EndsWith("packA/ui/logo.png", pack.GetImagePath("logo.png"));
            Assert.EndsWith("packA_UNSET/ui/back.png", pack.GetImagePath("back.png"));
            Assert.Null(pack.GetImagePath("none.png"));
        }

        [Fact]
        public void GetString_CurrentAndNamedLanguage_FallsBackToKey()
        {
            LocalizerManager.Instance.Init(MakeConfig());

            Assert.Equal("Bonjour", "packA/L00001".Localize());
            Assert.Equal("Hello", "packA/L00001".Localize("English"));
            Assert.Equal("Navigateur", TextEnum.SuperBrowser.Localize());
            // The msgstr "{0} fichiers" is filled with 3 to give "3 fichiers".
            Assert.Equal("3 fichiers", "packA/FMT".Format(3));
            // missing msgid: the key's last part; no .po for the language, or no pack: the key itself
            Assert.Equal("L00002", "packA/L00002".Localize());
            Assert.Equal("SuperBrowser", TextEnum.SuperBrowser.Localize("English"));
            Assert.Equal("noui/K", "noui/K".Localize());
        }

        [Fact]
        public void InitWithCopy_VersionCheck_UnsetAndLanguageOverlay()
        {
            foreach (var name in new[] { "mode.autoload.setting", "mode.lanselect.setting", "mode.resource.setting", "info.setting", "info.language.English.setting" })
                Put("pkg_UNSET/" + name, "unset " + name);
            foreach (var name in new[] { "mode.ignorefile.setting", "res.pub.en.po", "ui", "ym" })
                Put("pkg_UNSET/ui/" + name, "unset ui " + name);
            Put("pkg/ui/mode.resource.setting", "Version=1");
            Put("pkg/packA/mode.resource.setting", "Version=1");
            Put("pkg/packA/mode.autoload.setting", "a1");
            Put("pkg/packA/res.French.po", "");
            Put("pkg/French/info.setting", "Language=French");
            string src = Path.Combine(temp, "pkg"), setup = Path.Combine(temp, "setup");
            var m = LocalizerManager.Instance;
            // Set before Init, so the copy runs for French instead of using info.setting.
            m.CurrentLanguage = "French";

            m.Init(src, setup);

            Assert.Equal("a1", File.ReadAllText(Path.Combine(setup, "packA/mode.autoload.setting")));
            // The pack's .po file is not copied, but the pack's ui folder is created.
            Assert.False(File.Exists(Path.Combine(setup, "packA/res.French.po")));
            Assert.True(Directory.Exists(Path.Combine(setup, "packA/ui")));
            Assert.Equal("unset info.setting", File.ReadAllText(Path.Combine(setup, "info.setting")));
            Assert.Equal("unset ui ym", File.ReadAllText(Path.Combine(setup, "ui/ym")));
            Assert.Equal("Language=French", File.ReadAllText(Path.Combine(setup, "French/info.setting")));
            Assert.False(Directory.Exists(Path.Combine(setup, "French/ui")));
            // Init into the same setup folder twice throws; Assert.Throws matches exactly
            // System.Exception, not a subclass.
            Assert.Throws<Exception>(() => m.Init(src, setup));

            // same versions: nothing copied; new versions: copied again
            Put("pkg/packA/mode.autoload.setting", "a2");
            // Both mode.resource.setting versions are unchanged, so nothing is copied and the
            // edited "a2" stays in the source only.
            Assert.Equal(0, m.CopyFolder(src, setup));
            Assert.Equal("a1", File.ReadAllText(Path.Combine(setup, "packA/mode.autoload.setting")));
            Put("pkg/ui/mode.resource.setting", "Version=2");
            Put("pkg/packA/mode.resource.setting", "Version=2");
            // After both version files are bumped, both folders are copied again, so 2 is
            // returned.
            Assert.Equal(2, m.CopyFolder(src, setup));
            Assert.Equal("a2", File.ReadAllText(Path.Combine(setup, "packA/mode.autoload.setting")));
        }

        [Fact]
        public void ParsePoFile_MultilineEscapesHeaderAndUntranslated()
        {
            // The content has a header entry, a comment, msgctxt, a msgstr split over several
            // quoted lines with \n and \" escapes, and an empty msgstr.
            var path = Put("a.po", "msgid \"\"\nmsgstr \"\"\n\"Content-Type: text/plain\\n\"\n\n#: x.cs\nmsgctxt \"c\"\nmsgid \"A\"\nmsgstr \"\"\n\"one \"\n\"two\\n\\\"q\\\"\"\n\nmsgid \"B\"\nmsgstr \"\"\n\nmsgid \"C\"\nmsgstr \"3\"\n");

            var dict = StringLocalizeFileFormater.ParsePoFile(path);

            // 2 entries, A and C: the header (empty msgid) and the untranslated B are left out.
            Assert.Equal(2, dict.Count);
            // The quoted lines are joined as "one " + "two\n\"q\"", and the escapes are turned
            // into a newline and quotes.
            Assert.Equal("one two\n\"q\"", dict["A"]);
            Assert.Equal("3", dict["C"]);
        }

        [Fact]
        public void MergeA_MergesNestedObjectsAndOverwrites()
        {
            var src = JObject.Parse("{a:1,n:{x:1,y:2},k:[1]}");

            // Nested objects are merged key by key (x kept, y overwritten, z added), scalars are
            // overwritten, k is kept and b is added.
            src.MergeA(JObject.Parse("{a:2,n:{y:3,z:4},b:5}"));

            Assert.True(JToken.DeepEquals(JObject.Parse("{a:2,n:{x:1,y:3,z:4},k:[1],b:5}"), src));
        }

        [Fact]
        public void LanEnumText_EveryLanguageHasItsName()
        {
            foreach (LanEnum lan in Enum.GetValues(typeof(LanEnum)))
                Assert.False(string.IsNullOrWhiteSpace(lan.Text()));
            Assert.Equal("简体中文", LanEnum.SimplifiedChinese.Text());
        }
    }
}
