/*
 * Holds references to one entry's labels, slider transform and objects, with no logic of its own.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets Unity serialize these fields inline for Inspector assignment.
/// </summary>
[Serializable]
public class Achievement
{
    public Text title;
    public Text description;
    public Text rewardValue;
    public Text sliderText;
    public Text textOverIcon;
    public Transform slider;
    public GameObject completedText;
    public GameObject redeemButton;
    public GameObject doneBanner;
}
