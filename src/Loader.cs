/*
 * Loads a Texture2D by name from Resources/Textures, or returns null if it is missing.
 */
using UnityEngine;

public class Loader
{


	public static Texture2D GetTexture(string name)
	{
		return Resources.Load("Textures/"+name, typeof(Texture2D)) as Texture2D;
	}

}
