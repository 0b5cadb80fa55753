// Stand-in for Unity's audio types (UnityEngine.AudioSource, AudioClip), only as far as the game
// reaches them through Master Audio: a source holds a clip whose length src reads.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
	}
}
