/*
 * Lists the music tracks: fortrex, battle, boss, world map, friend scan, each zone's battle and
 * in-between tracks, and a cutscene, valued in declaration order.
 */
using UnityEngine;

public enum EMusic
{
    InFortexMusic,
    BattleMusic,
    InBetweenBattleMusic,
    JestroFight,
    BeastMasterFight,
    FlamaBattleMusic,
    InWorldMap,
    FriendScan,
    KnightoniaBattleMusic,
    KnightoniaInBetweenBattleMusic,
    AurumvilleBattleMusic,
    AurumvilleInBetweenBattleMusic,
    WastelandsBattleMusic,
    WastelandsInBetweenBattleMusic,
    WhiparellaBattleMusic,
    Cutscene01Music,
}
