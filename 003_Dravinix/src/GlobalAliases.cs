// The game's own config tables under the shorter names some parts use for them (AcePlaneProfile names AcePlaneCfgData "AcePlaneCfg").
global using AcePlaneCfg = Dravinix.AcePlaneCfgData;
