// The game's UI binding framework: PopPage_RankCompetition names ItemContext and UIBindingHelper while importing only
// BindingCore/UGUIBinding; these aliases give every file the UIBinding types under those names.
global using ItemContext = UIBinding.ItemContext;
global using UIBindingHelper = UIBinding.UIBindingHelper;
