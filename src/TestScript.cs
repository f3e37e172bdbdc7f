/*
 * Test serializes the current game data to JSON with Newtonsoft and discards the string; Start and
 * Update are empty.
 */
using Newtonsoft.Json;
using UnityEngine;

public class TestScript : MonoBehaviour
{
    public string str = "2022-12-19 10:15:45";


    void Test()
    {
        JsonConvert.SerializeObject(EvlaLio.Games.YLGY.GameManager.instance.data);
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
