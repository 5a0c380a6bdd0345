/*
 * Dresses a skinned body part by putting the mesh and materials of a static clothing object on
 * this object's SkinnedMeshRenderer. Undressing restores the default clothing, or clears the
 * renderer when there is none.
 */
using UnityEngine;

public class SkinPart : MonoBehaviour
{
    public GameObject currentClothes;
    public GameObject defaultClothes;
    
    /// <summary>
    /// newSKin must carry both a MeshFilter and a MeshRenderer.
    /// </summary>
    public void SetClothes(GameObject newSKin)
    {
        currentClothes = newSKin;

        //获取物体的skin Mesh属性
        Mesh mesh = currentClothes.GetComponent<MeshFilter>().sharedMesh;

        //读取物体的材质球
        Material[] materials = currentClothes.GetComponent<MeshRenderer>().sharedMaterials;

        //将网格属性  和材质 覆盖到角色类的相关属性
        GetComponent<SkinnedMeshRenderer>().sharedMesh = mesh;
        GetComponent<SkinnedMeshRenderer>().sharedMaterials =materials;
    }

    public void ResetClothes()
    {
        currentClothes = null;

        if (defaultClothes != null)
        {
            SetClothes(defaultClothes);
        }
        else
        {
            GetComponent<SkinnedMeshRenderer>().sharedMesh = null;
            GetComponent<SkinnedMeshRenderer>().sharedMaterials = new Material[0];
        }
    }
}
