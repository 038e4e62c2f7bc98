/*
 * Serializable record of one player objective, plus the enum of objective kinds; for Cheering
 * objectives, playerToCheer is compared with the cheered object.
 */
using System;
using UnityEngine;

[Serializable]
public struct ObjectiveData
{
    public ObjectiveEnum objectiveType;
    public UIObjective uiObjective;
    public bool completed;
    public bool timeBased;
    public float startTime;
    public float endTime;
    public string description;
    public GameObject playerToCheer;
}

[Serializable]
public enum ObjectiveEnum
{
    None,
    Cheering,
    Phone,
    Guestbook,
    StealPaintingBottomLeft,
    StealPaintingTopLeft,
    StealPaintingFarRight,
    StealPaintingMidRight
}
