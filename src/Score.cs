/*
 * Plain pairing of a name with an unsigned score value.
 */
using UnityEngine;

public class Score
{
    public string name;
    public uint score;
    public Score(string name, uint score)
    {
        this.name = name;
        this.score = score;
    }
}
