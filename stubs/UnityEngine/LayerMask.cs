// Stand-in for Unity's LayerMask over the project's fixed layer table.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = new string[32];

		static LayerMask()
		{
			// This table of layer names is fixed, whereas Unity reads layer names from the project
			// settings.
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
			names[8] = "Road"; names[9] = "OffRoad"; names[10] = "Kerb"; names[11] = "Track Barriers"; names[12] = "Car"; names[13] = "Car Trigger";
		}

		int m_Mask;

		public int value { get { return m_Mask; } }

		public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < 32; i++)
				if (names[i] != null && names[i] == layerName) return i;
			return -1;
		}
	}
}
