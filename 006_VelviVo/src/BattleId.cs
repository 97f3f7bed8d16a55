// The game's analytics code names the battle-mode enums through "BattleId" (its callers pass Dravinix.Base.EF5 values): one alias for that namespace.
global using BattleId = Dravinix.Base.EF5;
