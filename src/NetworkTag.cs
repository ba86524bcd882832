/*
 * Marks a GameObject with one of a fixed set of object kinds and exposes that kind's enum name as
 * a string.
 */
using UnityEngine;

public class NetworkTag : MonoBehaviour 
{

    /// <summary>
    /// Unity stores serialised enum fields as integers, so inserting or reordering members changes
    /// the kind of already configured objects; appending does not.
    /// </summary>
    public enum eTag
    {
        GirderTinyFront,
        GirderSmallFront,
        GirderSmallFrontHinged,
        GirderMediumFront,
        Windmill,
        CowBody,
        CowLeg,
        CowHead,
        CowBody2,
        CowLeg2,
        CowHead2,
        IcebergSmallSnow,
        IcebergBigSnow,
        IcebergRampRight,
        IcebergRampLeft,
        IceRaftRegular,
        GraveStoneSkull,
        GraveStoneTall,
        GraveStoneHeavyCross,
        GraveStoneStoneCross,
        SaucerWindow,
        Football,
        Coconut,
        DinosaurEgg
    }

    [SerializeField] private eTag networkTag;

    public string Tag
    {
        // The enum member name, e.g. CowHead2 gives "CowHead2".
        get { return networkTag.ToString(); }
    }

    public void SetTag(eTag tag)
    {
        networkTag = tag;
    }


}
