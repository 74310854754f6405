/*
 * Marks whether a token is handled normally or as preassembled.
 */
using Radiant.Boxes;
using UnityEngine;
using UnityEngine.EventSystems;

public enum TokenInteractionType { Normal, Preassembled }
