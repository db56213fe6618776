/*
 * Game settings read from JSON, where JsonUtility fills the public speed and difficulty fields by
 * name.
 */
using System;
using UnityEngine;

[Serializable]
public class GameState {
    public float speed;
    public string difficulty;

    public static GameState CreateFromJSON(string jsonString) {
        return JsonUtility.FromJson<GameState>(jsonString);
    }
}
