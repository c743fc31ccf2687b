/*
 * When it starts, walks the configured folder under the project's data path recursively and
 * collects every .bmp file. Each file outside the Converted subfolder is loaded through Resources,
 * its near-white pixels are made transparent, and the result is written as a PNG to that folder's
 * Converted subfolder. Resources.Load takes the subfolder relative to the scanned folder, so this
 * works only when the folder is a Resources folder.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Convert_Images : MonoBehaviour
{
	public string folder = "Resources";

	// Use this for initialization
	void Start()
	{
		ConvertImages();
	}

	void Update()
	{
	}

	void ConvertImages()
	{
		string path = Application.dataPath + "/" + folder + "/";
		List<string> files = GetAllFiles(path);
		ConvertFiles(files, path);
	}

	void ConvertFiles(List<string> files, string path)
	{
		for (int a = 0; a < files.Count; a++)
		{
			ConvertFile(files[a], path);
		}
	}

	void ConvertFile(string file, string path)
	{
		// Some systems list a subfolder's files with a backslash; resource paths take '/'.
		file = file.Replace('\\', '/');
		int index = file.LastIndexOf('/');
		// Path relative to the scanned root with a trailing slash, such as "Menu/"; files in the
		// root give an empty string.
		string subfolder = file.Substring(path.Length, index + 1 - path.Length);
		if (subfolder != "Converted/")
		{
			// Cuts off the four-character ".bmp", because Resources.Load takes names without an
			// extension.
			string fileName = file.Substring(index + 1, file.Length - index - 1 - 4);
			// Keeps six characters, the length of the id and language part that Bitmap.LoadTexture
			// appends after "Converted_".
			string convertedName = "Converted_" + fileName.Substring(0, 6);
			Texture2D texture = (Texture2D)Resources.Load(subfolder + fileName, typeof(Texture2D));
			Texture2D newTexture = new Texture2D(texture.width, texture.height);
			Color32[] pixels32 = texture.GetPixels32();
			for (int a = 0; a < pixels32.Length; a++)
			{
				// Pixels whose red, green and blue channels are all 253 to 255 count as white and
				// become fully transparent.
				if (pixels32[a].r > 252 && pixels32[a].g > 252 && pixels32[a].b > 252)
				{
					pixels32[a].a = 0;
				}
			}
			newTexture.SetPixels32(pixels32);
			newTexture.Apply();
			byte[] bytes = newTexture.EncodeToPNG();
			File.WriteAllBytes(Application.dataPath + "/" + folder + "/Converted/" + convertedName + ".png", bytes);
			Destroy(newTexture);
		}
	}

	List<string> GetAllFiles(string path)
	{
		List<string> returnFiles = new List<string>();
		var subDirs = Directory.GetDirectories(path);
		for (int a = 0; a < subDirs.Length; a++)
		{
			// Collects the files of the subfolders first, then adds this folder's own files.
			returnFiles.AddRange(GetAllFiles(subDirs[a]));
		}
		var files = Directory.GetFiles(path);
		for (int a = 0; a < files.Length; a++)
		{
			// The extension check is case-sensitive, so files ending in ".BMP" are skipped.
			if (files[a].Substring(files[a].Length - 4) == ".bmp")
			{
				returnFiles.Add(files[a]);
			}
		}
		return returnFiles;
	}
}
