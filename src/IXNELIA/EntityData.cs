/*
 * Declares an empty data class with no members.
 */
using UnityEngine;
namespace IXNELIA
{
    public class EntityData
    {
    }
}
