/*
 * Nine prize box kinds named by icon, numbered explicitly from zero to eight.
 */
using UnityEngine;

public enum PrizeBoxTypes
{
    icon_sword = 0, 
    icon_armor = 1,
    icon_elixir = 2,
    icon_fire = 3,
    icon_hummer = 4,
    icon_lightning = 5,
    icon_nodead = 6,
    icon_shield = 7,
    icon_snow = 8,
}
