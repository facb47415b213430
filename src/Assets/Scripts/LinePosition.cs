/*
 * Holds two endpoint objects and the line object that joins them.
 */
using UnityEngine;

public class LinePosition
{
    public GameObject StartGameObject;
    public GameObject EndGameObject;
    public GameObject Line;
}
