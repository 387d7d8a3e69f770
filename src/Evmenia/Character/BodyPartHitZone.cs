/*
 * Stores which body part a hit zone stands for, set in the Inspector or through Configure.
 */
using UnityEngine;

namespace Evmenia.Character
{
    public sealed class BodyPartHitZone : MonoBehaviour
    {
        public enum Part { Head, Chest, Arms, Waist, Legs }
        [SerializeField] private Part bodyPart;
        public Part BodyPart => bodyPart;
        public void Configure(Part value) { bodyPart = value; }
    }
}
