// Stand-in for the MobileMovieTexture movie player plug-in (namespace MMT), written from its caller
// (Title.cs). No video is decoded: a movie that is played ends on the next Update, raising
// onFinished once per Play, except with LoopCount -1, which loops until Stop and never finishes.
namespace MMT
{
	public class MobileMovieTexture : UnityEngine.MonoBehaviour
	{
		public delegate void OnFinished(MobileMovieTexture sender);
		public event OnFinished onFinished;

		public string Path { get; set; }
		public bool AbsolutePath { get; set; }
		public int LoopCount { get; set; }
		public bool Pause { get; set; }

		bool playing;

		public void Play() { playing = true; }
		public void Stop() { playing = false; }

		void Update()
		{
			if (!playing || Pause || LoopCount == -1) return;
			playing = false;
			onFinished?.Invoke(this);
		}
	}
}
