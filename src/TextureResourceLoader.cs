using UnityEngine;

/// <summary>
/// Shows the texture named TextureName (from Resources/Textures) on a material, unloading the
/// one it replaces.
/// </summary>
public class TextureResourceLoader : MonoBehaviour
{
	public Material material;

	private string m_textureName;
	private Texture2D m_texture;

	public Material Material
	{
		get { return material; }
	}

	public bool IsLoaded
	{
		get { return m_texture != null; }
	}

	/// <summary>
	/// Setting the current name again does nothing; null or empty just unloads.
	/// </summary>
	public string TextureName
	{
		get { return m_textureName; }
		set
		{
			if (value == m_textureName)
			{
				return;
			}

			Unload();
			m_textureName = value;
			if (!string.IsNullOrEmpty(value))
			{
				m_texture = AssetManager.LoadAsset<Texture2D>("Textures/" + value, true);
			}
			material.mainTexture = m_texture;
		}
	}

	private void Unload()
	{
		if (m_texture != null)
		{
			AssetManager.UnloadAsset(m_texture);
			m_texture = null;
		}
	}

	private void OnDestroy()
	{
		Unload();
	}
}
