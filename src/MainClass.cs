/*
 * Makes every method, field and property accessor with a given name in a given type public, then
 * saves the assembly over its own file. Main reads the file, type and member names from the
 * arguments and keeps one backup copy. It loads the assembly through Mono.Cecil from a copy of the
 * bytes in memory. Msg reports problems and waits for a keypress.
 */
using System;
using System.IO;
using Mono.Cecil;

namespace MakePublic
{
	class MainClass
	{
		
		public static void Main (string[] args)
		{
			if(args.Length>2) {
				string filepath = args[0];
				string className = args[1];
				string memberName = args[2];

				string directory = Path.GetDirectoryName(filepath);
				if (!string.IsNullOrEmpty(directory))
					Directory.SetCurrentDirectory(directory);
				filepath = Path.GetFileName(filepath);

				if(File.Exists(filepath)) {
					// An existing backup is never overwritten, so repeated runs keep the first
					// copy.
					if (!File.Exists(filepath+".backup")) {
						try {
							File.Copy(filepath, filepath+".backup");
						} catch {
							Msg("INFO: Unable to create a backup of \""+filepath+"\".");
						}
					}
					// Loading from memory keeps the file unlocked, so Write can replace it.
					byte[] data = File.ReadAllBytes(filepath);
					var dll = AssemblyDefinition.ReadAssembly(new MemoryStream(data));
					var type = dll.MainModule.GetType(className);

					if(type != null) {

						// Matching is by name alone, so all overloads become public.
						foreach (var item in type.Methods)
						{
							if (item.Name == memberName)
								item.IsPublic = true;
						}
						foreach (var item in type.Fields)
						{
							if (item.Name == memberName)
								item.IsPublic = true;
						}
						// Properties carry no visibility of their own; their accessors do.
						foreach (var item in type.Properties)
						{
							if (item.Name == memberName) 
							{
								if (item.GetMethod != null)
									item.GetMethod.IsPublic = true;
								if (item.SetMethod != null)
									item.SetMethod.IsPublic = true;
							}
						}

						try {
							dll.Write(filepath);
							Console.WriteLine("Done");
						} catch {
							Msg("ERROR: Could not write to the file name \""+filepath+"\".");
						}

					} else {
						Msg("ERROR: Class name \""+className+"\" doesn't exists.");
					}
				} else {
					Msg("ERROR: File name \""+filepath+"\" doesn't exists.");
				}
				
			} else { 
				Msg("USAGE: MakePublic \"FileName\" \"ClassName\" \"MemberName\"");
			}
		}

		public static void Msg(string text) {
			Console.WriteLine(text);
			Console.Read();
		}
	}
}
