/*
 * Keeps one lazily created manager that maps each resource pack folder under ConfigFolder to a
 * ResourcePack and answers string lookups by key, falling back to the key itself. The language is
 * read once from the Language entry of info.setting, defaults to English, and is cached in
 * _CurrentLanguage, which both CurrentLanguage and DefaultLanguage return. Init either loads a
 * folder as it stands, or first copies a source tree into a folder not yet enabled and then loads
 * that copy. Both paths end in SetupLoadFolder, which sets ConfigFolder and rebuilds the pack map.
 * Each ResourcePack reads CurrentLanguage while it is built, so the language must be settled
 * before packs are loaded.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using static Localization.TextExtendClass;

namespace Localization
{
	public class LocalizerManager
	{
		#region Pubilc Static Properties
		/// <summary>
		/// Created on the first read of Instance. The private constructor leaves resMap null, so
		/// lookups return their key until a folder is loaded.
		/// </summary>
		private static LocalizerManager _Instance;
		public static LocalizerManager Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new LocalizerManager();
				}
				return _Instance;
			}
		}
		#endregion

		/// <summary>
		/// Maps a pack's base name, such as "packA", to its loaded pack. It is null until the first
		/// Load and is replaced whole on each Load.
		/// </summary>
		private Dictionary<string, ResourcePack> resMap;

		/// <summary>
		/// Must end with "/", because paths are built by plain concatenation, as in ConfigFolder +
		/// "info.setting". GetBasePath also strips this prefix from pack paths.
		/// </summary>
		public string ConfigFolder = @"Config/";

		private string _CurrentLanguage;

		#region Constructors
		private LocalizerManager()
		{

		}
		#endregion
		private string DefaultLanguageFilePath => ConfigFolder + "info.setting";

		/// <summary>
		/// Picks the first settings file that exists: the local selection file, then the file named
		/// after the resolved language, then the English file, which is returned even if it does
		/// not exist.
		/// </summary>
		private string CurrentLanguageFilePath
		{
			get
			{
				string selectLanPath = ConfigFolder + "info.language.local.setting";
				if (File.Exists(selectLanPath))
				{
					return selectLanPath;
				}
				else
				{
					var defaultLanguage = this.DefaultLanguage;
					var curPath = ConfigFolder + "info.language." + defaultLanguage + ".setting";
					if (File.Exists(curPath))
					{
						return curPath;
					}
					else
					{
						return ConfigFolder + "info.language.English.setting";
					}
				}
			}
		}

		/// <summary>
		/// Reading resolves the language lazily. Assigning null or whitespace makes the next read
		/// resolve it again from info.setting.
		/// </summary>
		public string CurrentLanguage
		{
			get
			{
				InitCurrentLanguage();
				return _CurrentLanguage;
			}
			set
			{
				_CurrentLanguage = value;
			}
		}
		public string DefaultLanguage
		{
			get
			{
				InitCurrentLanguage();
				return _CurrentLanguage;
			}
		}

		#region Static Methods
		/// <summary>
		/// Runs only while no language is cached. Example with ConfigFolder "Config/": a line
		/// "Language = French" is split at its first '=', giving "French". That value is kept only
		/// if Config/French/ and Config/info.language.French.setting both exist; otherwise English
		/// stays.
		/// </summary>
		private void InitCurrentLanguage()
		{
			if (string.IsNullOrWhiteSpace(_CurrentLanguage))
			{
				_CurrentLanguage = "English";
				if (File.Exists(this.DefaultLanguageFilePath))
				{
					var lines = File.ReadAllLines(this.DefaultLanguageFilePath);
					var langLine = lines.ToList().Find((line) =>
					{
						var arr = line.Split(new[] { '=' }, 2);
						return arr[0].Trim() == "Language";
					});
					var val = langLine?.Split(new[] { '=' }, 2)[1]?.Trim();
					if (this.checkLans(val))
					{
						_CurrentLanguage = val;
					}

				}
			}
		}

		/// <summary>
		/// A language is usable only when both its folder and its
		/// info.language.&lt;name&gt;.setting file exist under ConfigFolder. Null is rejected.
		/// </summary>
		private bool checkLans(string val)
		{
			if (val == null) return false;
			return Directory.Exists(ConfigFolder + val + "/")
				&& File.Exists(ConfigFolder + "info.language." + val + ".setting");
		}
		#endregion Static Methods


		/// <summary>
		/// Registers every subfolder whose ui folder holds at least one file. Add throws on a
		/// duplicate base name.
		/// </summary>
		private void Load()
		{
			this.resMap = new Dictionary<string, ResourcePack>();
			foreach (var folder in Directory.GetDirectories(ConfigFolder))
			{
				// Folders without a ui subfolder, or with an empty one, are not treated as packs
				// and are skipped.
				if (!Directory.Exists(folder + "/ui")) continue;
				var files = Directory.GetFiles(folder + "/ui");
				if (files == null || files.Length <= 0) continue;
				// The key is the folder's path relative to ConfigFolder, so "Config/packA" gives
				// "packA". Building the ResourcePack also loads its .po file for the current
				// language.
				this.resMap.Add(folder.GetBasePath(), new ResourcePack(folder));
			}
		}

		private void Reload()
		{
			this.Clear();
			this.Load();
		}

		private void Clear()
		{
			this.resMap?.Clear();
		}

		/// <summary>
		/// Equal path strings count as equal without opening either file. Otherwise, files of
		/// different length differ, and files of the same length are read byte by byte until a
		/// mismatch or until both return -1 at the end. The result is true only when the loop ran
		/// to that end.
		/// </summary>
		private static bool FileCompare(string file1, string file2)
		{
			int file1byte;
			int file2byte;
			FileStream fs1;
			FileStream fs2;

			if (file1 == file2)
				return true;

			fs1 = new FileStream(file1, FileMode.Open);
			fs2 = new FileStream(file2, FileMode.Open);

			if (fs1.Length != fs2.Length)
			{
				fs1.Close();
				fs2.Close();
				return false;
			}

			do
			{

				file1byte = fs1.ReadByte();
				file2byte = fs2.ReadByte();

			}
			while ((file1byte == file2byte) && (file1byte != -1));

			fs1.Close();
			fs2.Close();
			return ((file1byte - file2byte) == 0);
		}


		/// <summary>
		/// 传入文件列表进行复制， 可按包含关系移除选中的文件，避免全局复制
		/// </summary>
		private void CopySrcFilesToDestFolder(List<string> srcFiles, string srcFolder, string destFolder, CopyOption option)
		{
			Debug.Assert(srcFolder.LastCharEqual("/"));
			Debug.Assert(destFolder.LastCharEqual("/"));

			// NotInclude skips paths containing option.Val, and OnlyInclude keeps only those
			// paths. Any other option copies every listed path.
			foreach (var relativeFilePath in srcFiles)
			{
				if (option == CopyOption.NotInclude)
				{
					//忽留除的文件不拷贝
					if (relativeFilePath.Contains(option.Val)) continue;
				}

				if (option == CopyOption.OnlyInclude)
				{
					//只拷贝
					if (!relativeFilePath.Contains(option.Val)) continue;
				}
				var souFile = FileHelper.Combine(srcFolder, relativeFilePath);
				var destFile = FileHelper.Combine(destFolder, relativeFilePath);
				// A file is copied, overwriting the old one, only when the destination is missing
				// or its bytes differ, so unchanged files are left untouched.
				if (!File.Exists(destFile) || !FileCompare(souFile, destFile))
				{
					File.Copy(souFile, destFile, true);
				}
			}
		}

		/// <summary>
		/// 文件夹是否不同
		/// </summary>
		/// <param name="src"></param>
		/// <param name="dest"></param>
		/// <returns></returns>
		private bool NeedUpdateFolder(string src, string dest)
		{
			// A missing destination always needs copying.
			if (!Directory.Exists(dest))
			{
				return true;
			}
			// Otherwise the two folders count as equal exactly when their packs'
			// Configuration.Version values match, whatever the files hold. Building both packs
			// also loads their .po files.
			var sourcePack = new ResourcePack(src);
			var destPack = new ResourcePack(dest);
			if (sourcePack.Configuration.Version == destPack.Configuration.Version)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A folder counts as an enabled config folder only when one of its immediate subfolders
		/// has, at its top level, a file whose name ends in info.setting.
		/// </summary>
		private static bool ConfigFolderExist(string folder)
		{
			if (!Directory.Exists(folder)) return false;
			var dirs = Directory.GetDirectories(folder);
			if (dirs == null || dirs.Length <= 0) return false;
			foreach (var dir in dirs)
			{
				if (Directory.GetFiles(dir, "*info.setting", SearchOption.TopDirectoryOnly).Length > 0)
				{
					return true;
				}
			}
			return false;
		}

		public void Init()
		{
			// This check runs only in Debug builds.
			Debug.Assert(LocalizerManager.ConfigFolderExist(ConfigFolder));
			Init(ConfigFolder);
		}
		public void Init(string setupConfigFolder)
		{
			// 确认资源下载包的原文件夹启用Localize,加载源文件开始I18N过程.
			Debug.Assert(LocalizerManager.ConfigFolderExist(setupConfigFolder));
			//1. 加载资源包(下载的)
			this.SetupLoadFolder(setupConfigFolder);
		}

		/// <param name="srcConfigFolder">原始包的mode包目录</param>
		/// <param name="setupConfigFolder">启用包的mode包目录</param>
		public void Init(string srcConfigFolder, string setupConfigFolder)
		{
			// 确认资源下载包的原文件夹启用Localize,加载源文件开始I18N过程.
			Debug.Assert(LocalizerManager.ConfigFolderExist(srcConfigFolder));
			// 确认资源加载包的目录不启用Localize
			if (LocalizerManager.ConfigFolderExist(setupConfigFolder))
			{
				// Throws rather than copying into a folder that already holds an enabled config.
				throw new Exception(
					$"Resouce mode filder {setupConfigFolder}  has been enabled! Great care will to be cause if you do that!");
			}
			// 将包从原始目录进行COPY
			this.CopyFolder(srcConfigFolder, setupConfigFolder);
			//1. 加载资源包(下载的)
			this.SetupLoadFolder(setupConfigFolder);
		}

		public void SetupLoadFolder(string folder)
		{
			// Adds the trailing "/" that the rest of the class concatenates onto. A null or blank
			// folder is stored unchanged.
			if (!String.IsNullOrWhiteSpace(folder) && !folder.LastCharEqual(@"/"))
			{
				folder += "/";
			}
			this.ConfigFolder = folder;
			this.Reload();
		}


		/// <summary>
		/// Returns null, after writing a message to the console, when no map is loaded or the key
		/// is unknown.
		/// </summary>
		public ResourcePack GetResourcePack(string key)
		{
			if (this.resMap != null && this.resMap.ContainsKey(key))
			{
				return this.resMap[key];
			}
			else
			{
				Console.Write("no package for key:{0}", key);
			}
			return null;
		}

		/// <summary>
		/// 通过 key获取语言包字符
		/// </summary>
		/// <param name="src"></param>
		/// <param name="lan"></param>
		/// <returns></returns>
		public string GetString(string src, string lan)
		{
			// The pack is chosen by the key's first segment, so "packA/L00001" looks in pack
			// "packA". Any miss (no map, no pack, or a null answer) returns src unchanged, so
			// unknown keys display as themselves.
			if (this.resMap != null)
			{
				var rp = this.GetResourcePack(src.GetBasePath());
				if (rp != null)
				{
					var image = rp.GetString(src, lan);
					if (image != null) return image;
				}
			}
			return src;
		}

		/// <summary>
		/// 通过 key获取语言包字符
		/// </summary>
		/// <param name="src"></param>
		/// <returns></returns>
		public string GetString(string src)
		{
			// Reading CurrentLanguage here resolves the language on first use.
			return GetString(src, this.CurrentLanguage);
		}

		#region Pubilc Methods

		/// <summary>
		/// Only rebuilds the pack map from the current ConfigFolder; nothing is fetched here.
		/// </summary>
		public void DownloadResources()
		{
			this.Reload();
		}

		/// <summary>
		///拷贝源文件到指定文件夹
		/// </summary>
		/// <param name="sourceFolder"></param>
		/// <param name="destFolder"></param>
		public int CopyFolder(string sourceFolder, string destFolder)
		{
			// Counts pack roots whose mode files were copied, summed over the recursion.
			int updateCount = 0;

			try
			{
				IOHelper.ForceCreateDirectory(destFolder);

				// For root directory files
				var destFileList = new List<string>();
				var fileList = Directory.GetFiles(sourceFolder).ToList();
				// A folder holding files named mode.* is treated as a pack root, and only those
				// root files are collected.
				for (int j = 0; j < fileList.Count; j++)
				{
					if (Path.GetFileName(fileList[j]).StartsWith("mode."))
					{
						destFileList.Add(Path.GetFileName(fileList[j]));
					}
				}
				if (destFileList.Count > 0)
				{
					var installedResourceFolder = destFolder + "/";
					// Copying happens only when the destination is missing or its version differs.
					// The ui folder is then created even if nothing goes into it.
					if (this.NeedUpdateFolder(sourceFolder, installedResourceFolder))
					{
						IOHelper.ForceCreateDirectory(installedResourceFolder);
						this.CopySrcFilesToDestFolder(destFileList, sourceFolder + "/", installedResourceFolder, CopyOption.Standby);
						var installedUi = Path.Combine(installedResourceFolder, "ui");
						updateCount++;
						IOHelper.ForceCreateDirectory(installedUi);
					}
				}
				else
				{
					// If both ui folders carry the same version, the whole subtree is left as is
					// and counts as zero.
					if (Directory.Exists(sourceFolder + "/ui"))
					{
						var packageFolder = sourceFolder + "/ui/";
						var resourceFolder = destFolder + "/ui/";
						if (!this.NeedUpdateFolder(packageFolder, resourceFolder))
						{
							return 0;
						}
					}
					// subDir files
					var folderList = Directory.GetDirectories(sourceFolder).ToList();
					// Recurses into each subfolder, using a destination folder of the same name,
					// and adds up their counts.
					updateCount += folderList.Sum(t => CopyFolder(t, destFolder + "/" + new DirectoryInfo(t).Name));
					// The first list names entries under the ui folder of _UNSET. The second names
					// root setting files, and it is also the list filtered for the language
					// folder's own copy.
					var subDestFilesList = new List<string>() { "mode.ignorefile.setting", "res.pub.en.po", "ui", "ym" };
					var subSrcFilesList = new List<string>() { "mode.autoload.setting", "mode.lanselect.setting", "mode.resource.setting", "info.setting", "info.language.English.setting" };
					// The standard files come from a sibling folder named after the source plus
					// "_UNSET". They are copied when the source is not for the default language or
					// is not itself an enabled config folder.
					var unsetFolder = sourceFolder + "_UNSET";
					//启用标准资源包  如果包目录等于默认语言而包内不存在， 则从默认包拷贝
					if (Directory.Exists(unsetFolder) && (!sourceFolder.Contains(this.DefaultLanguage) || !ConfigFolderExist(sourceFolder)))
					{
						this.CopySrcFilesToDestFolder(subDestFilesList, unsetFolder + "/ui/", destFolder + "/ui/", CopyOption.Standby);
						this.CopySrcFilesToDestFolder(subSrcFilesList, unsetFolder + "/", destFolder + "/", CopyOption.Standby);
					}

					//加载语言文件(加载语言文件后覆盖之前的)
					if (sourceFolder.Contains(this.CurrentLanguage))
					{
						// Applies only when the source path contains the current language name. It
						// runs after the _UNSET copy and is filtered by OnlyInclude.
						this.CopySrcFilesToDestFolder(subSrcFilesList, sourceFolder + "/", destFolder + "/", CopyOption.OnlyInclude);
					}
				}
			}
			catch (Exception e)
			{
				// Any failure, including one from a nested call, is rethrown as an IOException
				// that wraps the original exception.
				throw new IOException("Failed to update the resources folder or subfolder.Really? :)", e);
			}

			return updateCount;
		}

		#endregion
	}
}
