using System.IO;
using System.Reflection;
using SELDANOR.Common.Extensions;

namespace SELDANOR.Common
{
	public class AssemblyHelper
	{
		/// <summary>
		/// Returns in-memory stream to embedded resource of current calling assembly
		/// </summary>
		/// <param name="resourceRelativePath">Slash-separated path pointing to embedded resource excluding root directory of project assembly, e.g. Resources/XmlFiles/MyXmlFile.xml</param>
		/// <param name="assembly">Target assembly, where resource should be loaded. If null, then current calling assembly will be taken.</param>
		public static Stream GetAssemblyResourceStream(string resourceRelativePath, Assembly assembly = null)
		{
			if (resourceRelativePath.IsNullOrWhiteSpace())
				return null;

			// GetCallingAssembly must run here, in the public entry point; moved into a helper it
			// would return this assembly instead of the caller's.
			var targetAssembly = assembly ?? Assembly.GetCallingAssembly();
			var assemblyName = GetAssemblyName(targetAssembly);
			if (assemblyName.IsNullOrWhiteSpace())
				return null;

			// Manifest names are the assembly name plus the dotted folder path, e.g.
			// "Resources/Xml/A.xml" becomes "MyAsm.Resources.Xml.A.xml". This assumes the root
			// namespace matches the assembly name.
			var fullPath = assemblyName + "."
				+ resourceRelativePath.Replace('/', '.').Replace("\\", ".");

			return targetAssembly.GetManifestResourceStream(fullPath);
		}

		/// <summary>
		/// Returns textual content of embedded resource of current calling assembly
		/// </summary>
		/// <param name="resourceRelativePath">Slash-separated path pointing to embedded resource excluding root directory of project assembly, e.g. Resources/XmlFiles/MyXmlFile.xml</param>
		/// <param name="assembly">Target assembly, where resource should be loaded. If null, then current calling assembly will be taken.</param>
		public static string GetAssemblyResourceContent(string resourceRelativePath, Assembly assembly = null)
		{
			if (resourceRelativePath.IsNullOrWhiteSpace())
				return null;

			// The caller is resolved here and passed on, because inside GetAssemblyResourceStream
			// the calling assembly would be this one.
			var stream = GetAssemblyResourceStream(resourceRelativePath, assembly ?? Assembly.GetCallingAssembly());

			if (stream == null)
				return null;

			using (var reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Gives one temp subfolder per calling assembly, named after it.
		/// </summary>
		public static string GetCurrentAssemblyTemporaryFolderPath()
		{
			return Path.Combine(Path.GetTempPath(),
				GetAssemblyName(Assembly.GetCallingAssembly()));
		}

		public static string GetCurrentAssemblyName()
		{
			return GetAssemblyName(Assembly.GetCallingAssembly());
		}

		public static string GetAssemblyName(Assembly assembly)
		{
			if (assembly == null)
				return null;

			// FullName is the simple name followed by comma-separated version, culture and key
			// parts, so everything before the first comma is the simple name.
			var idx = assembly.FullName.IndexOf(',');	// assembly.FullName: "SELDANOR.SSMS.2017.Extension.SampleApp, Version=2.0.0.0, Culture=invariant language (Invariant Country), PublicKeyToken=null"
			return idx < 0 ? assembly.FullName : assembly.FullName.Substring(0, idx);
		}

		/// <summary>
		/// Extracts embedded resource to user's temp dir and returns the file path
		/// </summary>
		public static string GetResourceTemporaryLocationFilePath(string resourceName, string fileName)
		{
			if (string.IsNullOrWhiteSpace(resourceName))
				return null;

			// The resource is looked up in the caller's assembly, not in the one passed to the
			// other methods.
			var assembly = Assembly.GetCallingAssembly();
			
			var assemblyTempDirectoryPath = Path.Combine(Path.GetTempPath(), GetAssemblyName(assembly));

			if (!Directory.Exists(assemblyTempDirectoryPath))
				Directory.CreateDirectory(assemblyTempDirectoryPath);

			var filePath = Path.Combine(assemblyTempDirectoryPath, fileName);

			// An existing file is reused and not refreshed, so a changed resource is not written
			// again while the old copy remains.
			if (!File.Exists(filePath))
			{
				using (var stream = assembly.GetManifestResourceStream(resourceName))
				{
					// When the resource name is not found, the stream is null and no file is
					// created.
					if (stream != null)
						using (FileStream fileStream = File.Create(filePath))
							stream.CopyTo(fileStream);
				}
			}

			return filePath;
		}
	}
}
