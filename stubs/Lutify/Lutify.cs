// Stand-in for the Lutify colour-grading component: a component the game switches on and off; draws nothing.
using UnityEngine;

public class Lutify : MonoBehaviour { }
