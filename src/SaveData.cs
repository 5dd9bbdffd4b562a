/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;
using System.Xml.Serialization;

public class SaveData : MonoBehaviour
{
    void Start()
    {
	    
    }

    void Update()
    {
	
    }

}
