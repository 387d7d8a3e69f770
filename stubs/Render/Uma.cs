// Stand-in for UMA (not UMA's code): the avatar component the scripts look for; namespace UMA exists through it.
namespace UMA.CharacterSystem
{
    public class DynamicCharacterAvatar : UnityEngine.MonoBehaviour { }
}
