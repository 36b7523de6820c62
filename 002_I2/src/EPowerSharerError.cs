/*
 * Error kinds for power sharing: expired code, unsupported code, time zone, and misc.
 */
using UnityEngine;

public enum EPowerSharerError
{
    CodeExpired,
    CodeNotSupported,
    TimeZoneError,
    Misc,
}
