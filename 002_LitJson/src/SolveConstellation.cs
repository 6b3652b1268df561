/*
 * Holds inspector-set lists of float rotations per shape and a list of wheel transforms; it has no
 * methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class SolveConstellation : MonoBehaviour
{

    public List<float> correctEyeRotations = new List<float>();
    public List<float> correctMoonRotations = new List<float>();
    public List<float> correctStarRotations = new List<float>();
    public List<float> correctHeartRotations = new List<float>();

    public List<Transform> wheels = new List<Transform>();

}
