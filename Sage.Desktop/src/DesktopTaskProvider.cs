/*
 * Builds the task tree the application shell shows by reading task definition files and turning
 * their XML into task elements. Iniitialize keeps the shell, then loads the desktop's own file
 * and, after it, every provider registered under three categories. The results collect in the list
 * that Tasks returns. Each file's elements wait in three sorted buckets chosen by their SortLevel.
 * MergeSortedTasks then drains those buckets into either the top-level list or a new folder for
 * one provider, so each provider must be loaded and merged before the next one starts. Files
 * ending in .acx are decrypted before parsing, while .xml files are read as they are.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Drawing;
using System.Collections;
using Sage.Configuration;
using Sage.UI.AppShell;
using System.Security.Cryptography;
using System.Windows.Forms;

using PathRegistrar = Sage.Configuration.PathRegistrar;
using LibraryManager = Sage.Configuration.LibraryManager;
using Strings = Sage.Desktop.Strings;


namespace Sage.Desktop
{
	public class DesktopTaskProvider: ITaskProvider
	{
		#region Constants

		/// <summary>
		/// Category keys passed to the task registrar; each one selects a group of registered
		/// providers. The web-link key is read only by LoadWebLinks.
		/// </summary>
		private const string _suiteProviderCategory = "F2647C1D-D95B-4725-A4D5-B21D2D14D554";
		private const string _productProviderCategory = "8CF4310B-E044-45d0-ADA3-98DDA1B0FB04";
		private const string _thirdPartyProviderCategory = "A9A2758E-BD2E-404d-9889-2CFFFB725DBE";
		private const string _webLinkProviderCategory = "0308E15E-CB67-4e29-88C4-A99FC0A5253C";

		#endregion Constants

		#region Constructor

		public DesktopTaskProvider()
		{ }

		#endregion Constructor

		#region Public Methods

		/// <summary>
		/// Keeps the shell for later task and folder initialisation, then loads everything at once.
		/// Tasks stays empty until this runs. A second call appends a fresh copy to the same list,
		/// because nothing is cleared first.
		/// </summary>
		public void Iniitialize(IAppShell appshell)
		{
			_appshell = appshell;

			LoadTasks();
		}

		#endregion Public Methods

		#region Public Properties

		public ITaskElements Tasks
		{
			get
			{
				return _loadedTaskElements;
			}
		}

		#endregion Public Properties

		#region Private Methods

		private string DesktopTaskProviderFile
		{
			get
			{
				// Joins the shared location, the base path, the Tasks folder and the language id
				// with backslashes, so each language id has its own task file.
				return string.Format("{0}\\{1}\\Tasks\\{2}\\SageDesktopProvider.acx",
					LibraryManager.SharedConfigLocation,
					ConfigLocator.BaseConfigPath, ConfigLocator.LangId);
			}
		}

		private string DesktopWebLinksProviderFile
		{
			get
			{
				return string.Format("{0}\\{1}\\Tasks\\{2}\\SageWebLinksProvider.acx",
					LibraryManager.SharedConfigLocation,
					ConfigLocator.BaseConfigPath, ConfigLocator.LangId);
			}
		}

		/// <summary>
		/// The order of these calls is the order of the top-level list: the desktop's own tasks
		/// come first, then one folder per provider for each category in turn.
		/// </summary>
		private void LoadTasks()
		{
			LoadDesktopTasks();

			LoadTasksInCategory(_suiteProviderCategory);

			LoadTasksInCategory(_productProviderCategory);

			LoadTasksInCategory(_thirdPartyProviderCategory);
		}

		private void LoadDesktopTasks()
		{
			LoadTaskElementsFromFile(DesktopTaskProviderFile);

			// Desktop tasks are merged straight into the top-level list instead of being wrapped
			// in a folder.
			MergeSortedTasks(_loadedTaskElements);
		}

		private void LoadWebLinks()
		{
			LoadTaskElementsFromFile(DesktopWebLinksProviderFile);

			TaskElements links = new TaskElements();

			MergeSortedTasks(links);

            foreach (ITaskInfoSet webLinkProvider in DesktopRegistrar.TaskRegistrar.GetRegisteredTaskInfoByCategory(_webLinkProviderCategory))
            {
                LoadTasksFromProvider(webLinkProvider);
                AddWebLinkTaskProviderFolder(webLinkProvider.Key);
            }

			foreach (ITaskElement provider in _loadedWebLinkProviders.Values)
			{
				links.Add(provider);
			}

			TaskProviderFolder onTheWeb = new TaskProviderFolder(Strings.SageOnTheWeb, links);
			onTheWeb.Initialize(_appshell);

			_loadedTaskElements.Add(onTheWeb);
		}

		private void MergeSortedTasks(TaskElements mergedList)
		{
			// Drains the buckets in the order top, middle, bottom. Example: a file giving B (Top),
			// A, A and C (Bottom) yields B, A, A, C. Clearing each bucket keeps one provider's
			// tasks out of the next provider's folder.
			foreach (ITaskElement task in _topSortingTasks.Values)
			{
				mergedList.Add(task);
			}
			_topSortingTasks.Clear();

			foreach (ITaskElement task in _middleSortingTasks.Values)
			{
				mergedList.Add(task);
			}
			_middleSortingTasks.Clear();

			foreach (ITaskElement task in _bottomSortingTasks.Values)
			{
				mergedList.Add(task);
			}
			_bottomSortingTasks.Clear();
		}

		private void LoadTasksInCategory(string category)
		{
			foreach (ITaskInfoSet provider in DesktopRegistrar.TaskRegistrar.GetRegisteredTaskInfoByCategory(category))
			{
				// LoadTasksFromProvider only fills the buckets, and AddProviderTaskElement empties
				// them into a folder named after the provider key, so these two calls must stay
				// paired.
				LoadTasksFromProvider(provider);
                AddProviderTaskElement(provider.Key);
			}
		}

		private void LoadTasksFromProvider(ITaskInfoSet provider)
		{
			// The resolved provider path may name one file or a folder of files. A path that is
			// neither loads nothing and logs nothing.
			string path = DesktopRegistrar.PathRegistrar.ResolveUrl(provider.Path);

			if (File.Exists(path))
			{
				// A file that fails to load is logged as a warning and skipped, so the remaining
				// providers still load.
				try
				{
					LoadTaskElementsFromFile(path);
				}
				catch (Exception ex)
				{
					string message = string.Format(Strings.ErrorOccuredLoadingTasksFromFormat, provider.Path, ex.Message);
					Sage.Diagnostics.EventLogger.WriteMessage("DesktopTaskProvider", message, Diagnostics.MessageType.Warning);
				}
			}
			else if (Directory.Exists(path))
			{
				IStatusBar statusbar = _appshell.StatusBar;
				string lastStatus = statusbar.Text;
				bool showProgress = false;

				string[] files = ProviderFiles(path);

                // Progress is shown only when there are more than two files. DoEvents lets the
                // status bar repaint while loading holds the UI thread.
                if (files.Length > 2)
                {
                    showProgress = true;
                    statusbar.ShowProgress(
                        string.Format(Strings.LoadingFormat, _appshell.ApplicationInfo.GetPropertyValue("CatalogName")),
                        0, files.Length, 0, 1);
                    System.Windows.Forms.Application.DoEvents();
                }

				// Each file is tried on its own, so one bad file is logged and the rest of the
				// folder still loads.
				foreach (string file in files)
				{
					try
					{
						LoadTaskElementsFromFile(file);
					}
					catch (Exception ex)
					{
						string message = string.Format(Strings.ErrorOccuredLoadingFileFromProviderFolderFormat, file, provider.Path, ex.Message);
						Sage.Diagnostics.EventLogger.WriteMessage("DesktopTaskProvider", message, Diagnostics.MessageType.Warning);
					}
					if (showProgress)
					{
						statusbar.IncrementProgress();
						System.Windows.Forms.Application.DoEvents();
					}
				}

				// Puts back the status text that the progress display replaced.
				if (showProgress)
				{
					statusbar.Text = lastStatus;
					System.Windows.Forms.Application.DoEvents();
				}
			}
		}

		/// <summary>
		/// Returns every .acx file followed by every .xml file in the folder itself, without
		/// looking into subfolders. Example: 2 .acx and 3 .xml files give a 5-slot array, with the
		/// .xml paths at indices 2 to 4.
		/// </summary>
		private string[] ProviderFiles(string path)
		{
			string[] files = null;

			string[] acxFiles = Directory.GetFiles(path, "*.acx");
			string[] xmlFiles = Directory.GetFiles(path, "*.xml");

			files = new string[acxFiles.Length + xmlFiles.Length];

			for (int i = 0; i < acxFiles.Length; i++)
			{
				files[i] = acxFiles[i];
			}

			for (int i = 0; i < xmlFiles.Length; i++)
			{
				files[i + (acxFiles.Length > 0 ? acxFiles.Length : 0)] = xmlFiles[i];
			}

			return files;
		}

		private void AddProviderTaskElement(string folderName)
		{
			// A provider whose files yielded no elements gets no folder.
			TaskProviderFolder taskProviderFolder = BuildProviderFolder(folderName);
			if (taskProviderFolder != null)
				_loadedTaskElements.Add(taskProviderFolder);
		}

		private void AddWebLinkTaskProviderFolder(string folderName)
		{
			TaskProviderFolder webLinkProviderFolder = BuildProviderFolder(folderName);
			if (webLinkProviderFolder != null)
				_loadedWebLinkProviders.Add(webLinkProviderFolder.Name, webLinkProviderFolder);
		}

		private TaskProviderFolder BuildProviderFolder(string folderName)
		{
			TaskProviderFolder providerFolder = null;

			TaskElements elements = new TaskElements();

			// Merging here moves the buckets' contents into this folder's list. If the buckets
			// were empty the result is null and callers add nothing.
			MergeSortedTasks(elements);

			if (elements.Count > 0)
			{
				providerFolder = new TaskProviderFolder(folderName, elements);
				providerFolder.Initialize(_appshell);
			}

			return providerFolder;
		}

		private void LoadTaskElementsFromFile(string taskFile)
		{
			XmlDocument document = new XmlDocument();
			// With no resolver, loading fetches no external DTDs or entities.
			document.XmlResolver = null;
			document.Load(GetTaskStream(taskFile));

			// Files with a TaskSource/Common section hold typed task elements. Without that
			// section the file is read as a plain list of shortcuts and web links.
			XmlNode commonTasks = document.SelectSingleNode("//TaskSource/Common");

			if (commonTasks == null)
			{
				LoadGenericTasks(document);
			}
			else
			{
				// One factory serves every ITask element in this file.
				TaskReferenceFactory factory = new TaskReferenceFactory();
				factory.Initialize(_appshell);

                foreach (XmlNode node in commonTasks.SelectNodes("child::TaskElement"))
				{
					// The mere presence of NoAutoLoad skips the element, whatever its value.
					if (node.Attributes.GetNamedItem("NoAutoLoad") == null)
					{
						string sortLevel = string.Empty;
						if (node.Attributes.GetNamedItem("SortLevel") != null)
							sortLevel = node.Attributes.GetNamedItem("SortLevel").Value;

						// Only the exact, case-sensitive value true turns on the assembly check.
						bool verifyAssemblyExistence = false;
						if (node.Attributes.GetNamedItem("VerifyAssemblyExistence") != null)
							verifyAssemblyExistence = node.Attributes.GetNamedItem("VerifyAssemblyExistence").Value.Equals("true");

						if (verifyAssemblyExistence)
						{
							FilterMissingAssemblyNodes(node);
						}

						// A node the filter removed (its assembly is missing) makes no task.
						if (node.ParentNode == null)
							continue;

						ITaskElement task = null;
						// The object built from the node decides the next step. An ITask is
						// rebuilt by the factory from the node's full XML; any other element is
						// initialised from its TaskInfo child, if it has one.
						task = (ITaskElement)Activation.TypeFactory.CreateObject(node);

						if (task is ITask)
						{
							task = factory.CreateTask(node.OuterXml);
						}
						else
						{
							XmlNode info = node.SelectSingleNode("child::TaskInfo");

							if (info != null)
								task.InitializeFromXml(_appshell, info.OuterXml);
						}

						ITaskFolder taskFolder = task as ITaskFolder;
						// Folders whose Visible is false are dropped; elements that are not
						// folders are always kept.
						if (taskFolder == null || taskFolder.Visible)
						{
							string shortName = string.Empty;

							// Tasks sort by ShortName and folders by Name. Any other element sorts
							// under an empty name, ahead of the named ones.
							if (task is ITask)
								shortName = ((ITask)task).ShortName;
							else if (task is ITaskFolder)
								shortName = ((ITaskFolder)task).Name;

							// The key sorts by name and then by arrival, so elements that share a
							// name are all kept.
							switch (sortLevel.ToLower())
							{
								// SortLevel is compared lower-cased, so Top and TOP both match.
								// Any other value, or no value, goes to the middle bucket.
								case ("top"):
									_topSortingTasks.Add(Tuple.Create(shortName, _topSortingTasks.Count), task);
									break;
								case ("bottom"):
									_bottomSortingTasks.Add(Tuple.Create(shortName, _bottomSortingTasks.Count), task);
									break;
								default:
									_middleSortingTasks.Add(Tuple.Create(shortName, _middleSortingTasks.Count), task);
									break;
							}
						}
					}
				}
			}
		}

		private void LoadGenericTasks(XmlDocument document)
		{
			XmlNode genericTasks = document.SelectSingleNode("//TaskSource/All");

			if (genericTasks != null)
			{
				// Only Shortcut and WebLink children are read. Other nodes, and entries missing a
				// required attribute, are skipped without a message.
				foreach (XmlNode node in genericTasks.ChildNodes)
				{
					if (node.Name == "Shortcut")
					{
						// A shortcut needs Name and File; ID, Argument, StartIn and Icon are
						// optional. Name fills both the long and the short name.
						if (node.Attributes.GetNamedItem("Name") != null && node.Attributes.GetNamedItem("File") != null)
						{
							ExternalTask extTask = new ExternalTask();

							if (node.Attributes.GetNamedItem("ID") != null)
								extTask.ID = node.Attributes.GetNamedItem("ID").Value;

							extTask.Process = node.Attributes.GetNamedItem("File").Value;
							extTask.Initialize(_appshell);

							extTask.LongName = node.Attributes.GetNamedItem("Name").Value;
							extTask.ShortName = node.Attributes.GetNamedItem("Name").Value;

							if (node.Attributes.GetNamedItem("Argument") != null)
								extTask.Arguments = node.Attributes.GetNamedItem("Argument").Value;

							if (node.Attributes.GetNamedItem("StartIn") != null)
								extTask.WorkingDirectory = node.Attributes.GetNamedItem("StartIn").Value;

							SetIconIfExists(node, extTask);

							TaskReference extTaskRef = new TaskReference(extTask);

							// Generic entries always go to the middle bucket, since no SortLevel
							// is read for them.
							_middleSortingTasks.Add(Tuple.Create(extTask.ShortName, _middleSortingTasks.Count), extTaskRef);
						}
					}
					else if (node.Name == "WebLink")
					{
						// A web link needs ID, Name and Url; the Url is handed to Initialize.
						if (node.Attributes.GetNamedItem("ID") != null &&
							node.Attributes.GetNamedItem("Name") != null &&
							node.Attributes.GetNamedItem("Url") != null)
						{
							WebLinkTask extTask = new WebLinkTask();
							extTask.ID = node.Attributes.GetNamedItem("ID").Value;
							extTask.Initialize(_appshell, node.Attributes.GetNamedItem("Url").Value);

							extTask.LongName = node.Attributes.GetNamedItem("Name").Value;
							extTask.ShortName = node.Attributes.GetNamedItem("Name").Value;

							SetIconIfExists(node, extTask);

							TaskReference extTaskRef = new TaskReference(extTask);

							_middleSortingTasks.Add(Tuple.Create(extTask.ShortName, _middleSortingTasks.Count), extTaskRef);
						}
					}
				}
			}
		}

		private void SetIconIfExists(XmlNode node, BaseTask task)
		{
			if (node.Attributes.GetNamedItem("Icon") != null)
			{
				string iconFile = PathRegistrar.ResolveUrl(node.Attributes.GetNamedItem("Icon").Value);

				// Only an existing file with a .ico extension, matched case-insensitively, is
				// used. Anything else leaves the task without an icon.
				if (File.Exists(iconFile) && String.Compare(Path.GetExtension(iconFile), ".ico", true) == 0)
				{
					Icon iconTemp = new Icon(iconFile);

					// The icon is registered under the task's ID while its handle is still live,
					// and the Icon object is disposed right after.
					int iconIndex = _appshell.ImageManager.AddIconToImageList(task.ID, iconTemp.Handle);

					iconTemp.Dispose();

					// The image index and the resolved path are written by reflection into fields
					// named _iconIndex and _iconFile. If the task's type has neither field, only
					// the image-list entry changes.
					FieldInfo[] fields = task.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
					foreach (FieldInfo info in fields)
					{
						if (info.Name == "_iconIndex")
						{
							info.SetValue(task, iconIndex);
						}
						else if (info.Name == "_iconFile")
						{
							info.SetValue(task, iconFile);
						}
					}
				}
			}
		}

		private static void FilterMissingAssemblyNodes(XmlNode node)
		{
			XmlNodeList nodes = node.SelectNodes("//TaskElement/TaskInfo/@VerifyAssemblyExistence");

			foreach (XmlNode taskNode in nodes)
			{
				XmlAttribute taskVerifyAssemblyExistence = taskNode as XmlAttribute;
				// Only attributes whose value is exactly true trigger a check.
				if (taskVerifyAssemblyExistence == null || taskVerifyAssemblyExistence.Value == null ||
					!taskVerifyAssemblyExistence.Value.Equals("true"))
					continue;

				XmlElement element = taskVerifyAssemblyExistence.OwnerElement;
				if (element == null)
					continue;

				string assembly = string.Empty;
				if (element.Attributes.GetNamedItem("Assembly") != null)
				{
					assembly = element.Attributes.GetNamedItem("Assembly").Value;
				}

				string codebase = string.Empty;
				if (element.Attributes.GetNamedItem("Codebase") != null)
				{
					codebase = element.Attributes.GetNamedItem("Codebase").Value;
				}

				// An element with no Assembly attribute is never removed.
				if (assembly.Length > 0)
				{
					if (!AssemblyFileExists(assembly, codebase))
					{
						//Remove the Task's TaskElement node from the parent
						XmlNode taskElementNode = element.ParentNode;
						if (taskElementNode != null)
						{
							XmlNode commonNode = taskElementNode.ParentNode;
							if (commonNode != null)
							{
								// Removing the TaskElement from its parent detaches it, and the
								// caller detects this through a null ParentNode.
								commonNode.RemoveChild(taskElementNode);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks if an assembly (DLL or EXE) exists.
		/// </summary>
		/// <param name="sAssembly">The name of the assembly, without extension.</param>
		/// <param name="sCodeBase">The codebase, which is the full path to the file, or if it starts with
		/// "[" and ends with "]" is a key to look up the path in the library file.
		/// ExpandCodebaseKey will resolve the key part of sCodeBase and return the path.
		/// If sCodeBase is empty, names ending in DLL or EXE are resolved through Paths.AssemblyFullPath;
		/// any other name is taken to exist.</param>
		private static bool AssemblyFileExists(string sAssembly, string sCodeBase)
		{
			// With a codebase, a .dll is looked for first and then an .exe in the expanded folder.
			// A codebase that expands to nothing falls through to false.
			if (sCodeBase.Length > 0)
			{
				string sPath = DesktopTaskProvider.ExpandCodebaseKey(sCodeBase);
				if (sPath.Length > 0)
				{
					FileInfo fInfo = new FileInfo(Path.Combine(sPath, sAssembly + ".dll"));
					if (fInfo.Exists)
						return true;
					fInfo = new FileInfo(Path.Combine(sPath, sAssembly + ".exe"));
					if (fInfo.Exists)
						return true;
				}
			}
			else if (sAssembly.EndsWith("DLL") || sAssembly.EndsWith("EXE"))
			{
				// The DLL/EXE suffix test is case-sensitive. A FileNotFoundException from the path
				// lookup counts as a missing assembly.
				try
				{
					FileInfo fInfo = new FileInfo(Paths.AssemblyFullPath(sAssembly));
					return fInfo.Exists;
				}
				catch (FileNotFoundException)
				{
				}
			}
			else
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Expands a CodebaseKey into the full path to the file.
		/// If the codebase key starts with "[" and ends with "]", it is a key to look up the path in the library file.
		/// PathRegistrar.ResolveUrl will resolve the key part of the codebase and return the path.
		/// If codebase is empty, or the resulting directory does not exist, an empty string is returned.
		/// </summary>
		public static string ExpandCodebaseKey(string codebaseKey)
		{
			string path = string.Empty;

			if (codebaseKey.Length > 0)
			{
				path = codebaseKey;
				// The key is expanded only when it is longer than two characters and has brackets
				// at both ends, so [] stays a literal path. Example: [Bin] resolves Bin through
				// PathRegistrar, while an unbracketed folder path is used as given.
				if (codebaseKey.Length > 2 && codebaseKey[0] == '[' && codebaseKey[codebaseKey.Length - 1] == ']')
				{
					codebaseKey = codebaseKey.Substring(1, codebaseKey.Length - 2);
					path = PathRegistrar.ResolveUrl(codebaseKey);
				}
				// Bracketed or not, a path to a folder that does not exist comes back empty.
				if (!Directory.Exists(path))
				{
					return string.Empty;
				}
			}

			return path;
		}

		public static Stream GetTaskStream(string taskFile)
		{
			// The whole file is read into memory and closed before parsing. The extension is
			// compared lower-cased, so .ACX files are decrypted too.
			byte[] data = ReadBytes(taskFile);

			if (Path.GetExtension(taskFile).ToLower() == ".acx")
			{
				data = Crypto(data, EncryptionAction.Decrypt);
			}

			return new MemoryStream(data, 0, data.Length);
		}

		private static byte[] ReadBytes(string path)
		{
			byte[] data = null;

			FileStream sourceStream = new FileStream(path, FileMode.Open, FileAccess.Read);
			BinaryReader reader = new BinaryReader(sourceStream);

			// Read the unencrypted data
			data = reader.ReadBytes((int)sourceStream.Length);

			reader.Close();
			sourceStream.Close();

			return data;
		}

		private enum EncryptionAction { Encrypt, Decrypt };

		private static byte[] Crypto(byte[] data, EncryptionAction action)
		{
			byte[] cryptoData = null;
			byte[] key = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
			byte[] iv = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

			DESCryptoServiceProvider csp = new DESCryptoServiceProvider();

			// Either direction runs the whole buffer through a single TransformFinalBlock call, so
			// input and output are complete buffers with no streaming.
			if (action == EncryptionAction.Encrypt)
				cryptoData = csp.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
			else
				cryptoData = csp.CreateDecryptor(key, iv).TransformFinalBlock(data, 0, data.Length);

			return cryptoData;
		}

		#endregion Private Methods

		#region Private Data Members

		/// <summary>
		/// Set by Iniitialize and needed by every load step that initialises tasks or folders or
		/// uses the status bar.
		/// </summary>
		private IAppShell _appshell = null;
		private readonly TaskElements _loadedTaskElements = new TaskElements();

		/// <summary>
		/// Staging buckets keyed by (name, arrival index) tuples, so entries order by name and then
		/// by arrival. They fill while files load and are emptied only by MergeSortedTasks.
		/// </summary>
		private readonly SortedList _topSortingTasks = new SortedList();
		private readonly SortedList _middleSortingTasks = new SortedList();
		private readonly SortedList _bottomSortingTasks = new SortedList();
		/// <summary>
		/// Web-link provider folders keyed by folder name; SortedList.Add throws if two folders
		/// share a name.
		/// </summary>
		private readonly SortedList _loadedWebLinkProviders = new SortedList();

		#endregion Private Data Members
	}
}
