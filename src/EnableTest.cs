/*
 * A MonoBehaviour whose Start, Update and OnEnable bodies are empty.
 */
using UnityEngine;

public class EnableTest : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
    
    }

    void OnEnable()
    {

    }
}
