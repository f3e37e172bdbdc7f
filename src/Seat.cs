/*
 * Holds three Inspector-assigned transforms: tr_seat, tr_in and tr_out.
 */
using UnityEngine;

public class Seat : MonoBehaviour
{
    public Transform tr_seat;
    public Transform tr_in;
    public Transform tr_out;
}
