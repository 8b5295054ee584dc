/*
 * Holds a private rule dictionary; neither type reads or exposes its fields.
 */
using UnityEngine;
using System.Collections.Generic;
public class PF_GameRules : MonoBehaviour {
    private Dictionary<string, Rule> rules;
}
public class Rule
{
    private int displayName;
    private object value;
}
