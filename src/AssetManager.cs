/*
 * When the singleton wakes, it builds a name-to-sprite dictionary from an array assigned in the
 * inspector, then serves sprites by name. A duplicate name logs an error and pauses the editor,
 * and only the first sprite with that name is kept.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetManager : SingletonBase<AssetManager>
{
    public Sprite[] spriteReferences;
    private Dictionary<string, Sprite> spritesDictionary;
    
    protected override void OnAwake()
    {
        Sprite[] references = spriteReferences;
        spritesDictionary = new Dictionary<string, Sprite>(references.Length);

        for (int i = 0; i < references.Length; i++)
        {
            if (!spritesDictionary.ContainsKey(references[i].name))
            {
                spritesDictionary.Add(references[i].name, references[i]);
            }
            else
            {
                Debug.LogError("ERROR!: dictionary already has entry for " + references[i].name);
                Debug.Break();
            }
        }
    }

    public Sprite GetSprite(string spriteName, bool mayReturnNull = false)
    {
        // When mayReturnNull is false, an unknown name makes the indexer below throw
        // KeyNotFoundException.
        if(mayReturnNull && !spritesDictionary.ContainsKey(spriteName))
        {
            return null;
        }

        return spritesDictionary[spriteName];
    }
}
