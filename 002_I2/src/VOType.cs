/*
 * Three VO kinds: PowerVO, DialogVO and QuoteVO, valued 0 to 2.
 */
using UnityEngine;

public enum VOType
{
    PowerVO,
    DialogVO,
    QuoteVO,
}
