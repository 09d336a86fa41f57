// Stands in for UnityEngine.LayerMask (Unity engine): layer names and masks.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers; other names take the next free user layer from 8 on first ask.
		private static readonly List<string> m_layerNames = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public int value;

		public static int NameToLayer(string layerName)
		{
			if (!m_layerNames.Contains(layerName))
				m_layerNames.Add(layerName);
			return m_layerNames.IndexOf(layerName);
		}

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
	}
}
