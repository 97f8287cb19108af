/*
 * Pairs a TextureImage with a quantity in ItemSlot, and writes bytes, lines or text to files under
 * Unity's persistentDataPath. Each file name is three prefix strings, from StringResources.oxl,
 * Network2.mre and StringResources.oxm, followed by the given name.
 */
namespace Network
{
	
	using System.IO;
	using App.Localization;
	using Core;
	
	
	public class ItemSlot
	{
		
		public TextureImage Definition;
		
		public int Quantity;
		
		public ItemSlot()
		{
		}
		
		public ItemSlot(TextureImage a, int b)
		{
			Definition = a;
			Quantity = b;
		}
	}

	
	
	
	public class FileExport
	{
		
		/// <summary>
		/// Path.Combine joins the data folder and the built name, and File.WriteAllBytes creates or
		/// overwrites that file.
		/// </summary>
		public static void SaveBytes(string name, byte[] data)
		{
			File.WriteAllBytes(Path.Combine(UnityEngine.Application.persistentDataPath, string.Concat(new object[]
			{
				StringResources.oxl(),
				Network2.mre(),
				StringResources.oxm(),
				name
			})), data);
		}
		
		public static void SaveLines(string name, string[] data)
		{
			File.WriteAllLines(Path.Combine(UnityEngine.Application.persistentDataPath, string.Concat(new object[]
			{
				StringResources.oxl(),
				Network2.mre(),
				StringResources.oxm(),
				name
			})), data);
		}

		public static void SaveText(string name, string data)
		{
			File.WriteAllText(Path.Combine(UnityEngine.Application.persistentDataPath, string.Concat(new object[]
			{
			        StringResources.oxl(),
			        Network2.mre(),
			        StringResources.oxm(),
			        name
			})), data);
		}
	}
}
