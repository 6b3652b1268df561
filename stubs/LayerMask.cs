// Stand-in for UnityEngine.LayerMask (engine): layer numbers by name (built-in names, then others from 8 in order of first use).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};
		static int nextUserLayer = 8;

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

		// Names the project uses get fixed numbers for the whole process; -1 once the 32 layers are taken.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			lock (layers)
			{
				int layer;
				if (!layers.TryGetValue(layerName, out layer))
				{
					if (nextUserLayer > 31)
					{
						return -1;
					}
					layer = nextUserLayer++;
					layers[layerName] = layer;
				}
				return layer;
			}
		}
	}
}
