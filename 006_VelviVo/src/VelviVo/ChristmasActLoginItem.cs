/*
 * Drives one daily login reward cell in the Christmas activity, adding a title and a last-cell
 * flag to the shared reward model.
 */
using Dravinix;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
namespace VelviVo
{
	public class ChristmasActLoginItem : ActivityRewardModel
	{
		public string Title { get => _privateTitleProperty.GetValue (); set => _privateTitleProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
		    
		public bool IsLast { get => _privateIsLastProperty.GetValue (); set => _privateIsLastProperty.SetValue (value); }
		private readonly UIBinding.BoolProperty _privateIsLastProperty = new UIBinding.BoolProperty();
        
		/// <summary>
		/// Only a receivable reward sends the server claim by its position index, with analytics on
		/// success; every other state falls back to the base click behaviour.
		/// </summary>
		public override void Click()
		{
			if (State == (int)ActivityRewardState.CanReceive)
			{
				Client.BlockedRequest("ChristmasActLogic:ReceiveLoginReward", PositionIndex).OnRequestSuccess(_ =>
				{
					GA.GameAnalysis.GA_Christmas_Login(PositionIndex);
				});
			}
			else
			{
				base.Click();
			}
		}
	}
}
