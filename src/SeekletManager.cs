/*
 * Builds a name-to-value lookup from the inspector-filled ysArray when the component wakes, and
 * serves it through a static instance. GetCryptSign and GetCryptKey read two fixed entries; GetKey
 * reads any entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic; 

public class SeekletManager : MonoBehaviour
{
    [Serializable]
    public class SeekletPair
    {
        public string keyName;
        public string value;
    }
    
    public SeekletPair[] ysArray = new SeekletPair[0];


    
    private static SeekletManager instance_;
    private const string CRYPT_SIGN_NAME = "cryptSign"; 
    private const string CRYPT_SIGN_KEY = "cryptKey"; 

    private Dictionary<string, string> ysMap = new Dictionary<string, string>();
    
    void Awake()
    {
        if (instance_)
        {
            Debug.LogError("Constructor twice!!!");
        }
        instance_ = this;
        
        foreach(var pair in ysArray)
        {
            // When a keyName repeats, the later array element's value is kept.
            ysMap[pair.keyName] = pair.value;
        }
    }


    public static SeekletManager GetInstance()
    {
        return instance_;
    }
    
    public string GetCryptSign()
    {
        // The indexer throws KeyNotFoundException when no pair has this name, and every getter
        // needs Awake to have run first.
        return ysMap[CRYPT_SIGN_NAME];
    }
    
    public string GetCryptKey()
    {
        return ysMap[CRYPT_SIGN_KEY];
    }
    
    public string GetKey(string keyName)
    {
        return ysMap[keyName];
    }

}
