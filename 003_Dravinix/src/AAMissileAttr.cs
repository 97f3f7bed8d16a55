/*
 * Holds one level's stats for an anti-aircraft missile as a serializable record, plus a helper
 * that picks a reload value at random from a configured list.
 */
using System;
using UnityEngine;

[Serializable]
public class AAMissileAttr
{
    public int level;
    public int hp;
    public float damage;
    public float lockSpeed;
    public float lockRange;
    public float traceAbility;
    public float speed;
    public float acc;
    public float traceAngMax;
    public float[] reloadSpd;
    public float precision;
    public float fireProb;
    public float doubleFireProb;
    public int gold;

    public float GetRandomReloadSpd()
    {
        // With a null or empty list there is nothing to index, so a fixed reload value of 2 is
        // returned instead.
        if(reloadSpd == null || reloadSpd.Length == 0)
        {
            return 2;
        }
        // Unity's integer Random.Range excludes its upper bound, so indexes run from 0 to
        // Length-1; with three entries, each has a one-in-three chance.
        return reloadSpd[UnityEngine.Random.Range(0, reloadSpd.Length)];
    }

    public override string ToString()
    {
        return $"[AAMissileAttr: level={level}, hp={hp}, damage={damage}, lockSpeed={lockSpeed}, lockRange={lockRange}, traceAbility={traceAbility}, speed={speed}, acc={acc}, traceAngMax={traceAngMax}, reloadSpd={reloadSpd}, precision={precision}, fireProb={fireProb}, doubleFireProb={doubleFireProb}, gold={gold}]";
    }
}
