/*
 * Holds the integer that a Key's KeyValue must equal for Unlock to print.
 */
using UnityEngine;

public class Lock : MonoBehaviour
{
    public int LockValue;
}
