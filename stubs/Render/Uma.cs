// Stand-in for the Unity engine (not Unity's code): UMA's DynamicCharacterAvatar, a stand-in for UMA (not UMA's code); namespace UMA exists through it.
namespace UMA.CharacterSystem
{
    public class DynamicCharacterAvatar : UnityEngine.MonoBehaviour { }
}
