// Stand-in for the FastBloom image effect, written from its caller (GameManager.cs, which only
// switches it on through the inherited enabled). It draws nothing.
public class FastBloom : UnityEngine.MonoBehaviour { }
