using UnityEngine;

// Scene-wide store of skid mark sections, a ring that overwrites the oldest when full. Each
// section links to the previous one of its strip (-1 starts a strip). Marks are not drawn here;
// the skid smoke is a ParticleEmitter on a child, which Car finds.
public class Skidmarks : MonoBehaviour
{
	private struct Section
	{
		public Vector3 Position;
		public Vector3 Normal;
		public float Intensity;
		public int LastIndex;
	}

	private const int MaxMarks = 1024;
	private Section[] Sections = new Section[MaxMarks];
	private int MarkCount;

	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
	{
		int index = MarkCount % MaxMarks;
		MarkCount++;
		Sections[index].Position = pos;
		Sections[index].Normal = normal;
		Sections[index].Intensity = Mathf.Clamp01(intensity);
		Sections[index].LastIndex = lastIndex;
		return index;
	}
}
