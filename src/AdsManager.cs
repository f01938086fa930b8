/*
 * Declares static events for rewarded video results: completed, cancelled, or unable to show.
 */
using System;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public static event Action OnRewardedVideoComplete;

    public static event Action OnRewardedVideoCancelled;

    public static event Action OnRewardedVideoCantShow;
}
