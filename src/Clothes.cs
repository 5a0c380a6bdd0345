/*
 * Inspector data tagging a clothing piece by type and gender, and by which clothing type it hides.
 */
using UnityEngine;


public class Clothes : MonoBehaviour
{
    public ClothesType type;

    public bool hide;

    public ClothesType hides;

    public CharacterGender characterGender;
}
