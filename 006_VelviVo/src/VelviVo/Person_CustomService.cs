/*
 * Customer service ticket form with a question dropdown built from five localized keys, an email
 * field and a detail field. Commit validates the input, then sends "OALogic:SendTicket" with the
 * chosen question text, the detail and the email. On success it sets Complete. A static _instance,
 * set in OnCreate and cleared in OnDestroy, lets Editing report whether the open form has text in
 * it. Fields are reset on bring-in and on dismiss.
 */
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class QuestionItem : UIBinding.ItemContext
    {
        private readonly UIBinding.BoolProperty _privateSelectedProperty = new UIBinding.BoolProperty();
        public bool Selected
        {
            get { return _privateSelectedProperty.GetValue(); }
            set { _privateSelectedProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateQuestionProperty = new UIBinding.Property<string>();
        public string Question
        {
            get { return _privateQuestionProperty.GetValue(); }
            set { _privateQuestionProperty.SetValue(value); }
        }
    }

    public class Person_CustomService : AbstractPage
    {
	    private static Person_CustomService _instance;

	    /// <summary>
	    /// True only while a page instance exists and either the detail or the email is non-empty.
	    /// </summary>
	    public static bool Editing
	    {
		    get
		    {
			    return _instance != null && (!string.IsNullOrEmpty(_instance.Detail) 
			                                 || !string.IsNullOrEmpty(_instance.CommonUsedEmail));
		    }
	    }

	    private readonly UIBinding.Property<string> _privateCommonUsedEmailProperty = new UIBinding.Property<string>();
        public string CommonUsedEmail
        {
            get { return _privateCommonUsedEmailProperty.GetValue(); }
            set { _privateCommonUsedEmailProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateCurrentQuestionProperty = new UIBinding.Property<string>();
        public string CurrentQuestion
        {
            get { return _privateCurrentQuestionProperty.GetValue(); }
            set { _privateCurrentQuestionProperty.SetValue(value); }
        }

        private readonly UIBinding.BoolProperty _privateDropVisibleProperty = new UIBinding.BoolProperty();
        public bool DropVisible
        {
            get { return _privateDropVisibleProperty.GetValue(); }
            set { _privateDropVisibleProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateDetailProperty = new UIBinding.Property<string>();
        public string Detail
        {
            get { return _privateDetailProperty.GetValue(); }
            set { _privateDetailProperty.SetValue(value); }
        }

        private readonly UIBinding.BoolProperty _privateCompleteProperty = new UIBinding.BoolProperty();
        public bool Complete
        {
            get { return _privateCompleteProperty.GetValue(); }
            set { _privateCompleteProperty.SetValue(value); }
        }

        private readonly UIBinding.Collection<QuestionItem> _privateItemList = new UIBinding.Collection<QuestionItem>();
        public UIBinding.Collection<QuestionItem> ItemList { get { return _privateItemList; } }

        private readonly string[] _questions = new[]
        {
            "AccountIssue",
            "PaymentIssue",
            "SuggestionAndFeedback",
            "ReportIssue",
            "OtherIssue",
        };

        public InputField DetailInput;
        
        public override void OnCreate()
        {
	        _instance = this;
	        // Each edit writes back the filtered text, with newlines removed and 2000 passed to
	        // InputFilter.Filter as its limit.
	        DetailInput.onValueChanged.AddListener(t =>
	        {
		        DetailInput.text = ProcessDetailInput(t);
	        });
        }
        
        string ProcessDetailInput(string text)
        {
	        text = InputFilter.RemoveNewline(text);
	        bool influence;
	        return InputFilter.Filter(text, out influence, 2000);
        }

        public override void OnBringIn()
        {
	        // The chained assignment clears both fields with one value.
	        CommonUsedEmail = Detail = string.Empty;
            InitQuestions();
            ItemList.OnItemSelect += OnItemSelected;
        }

        /// <summary>
        /// The first question starts selected and is remembered as _lastSelected. Labels are stored
        /// as localized text, and CurrentQuestion is that text, so the ticket carries the localized
        /// label.
        /// </summary>
        void InitQuestions()
        {
            for (int i = 0, cnt = _questions.Length; i < cnt; i++)
            {
                QuestionItem model = UIBinding.UIBindingHelper.GetItem<QuestionItem>(i, ItemList);
                model.Selected = false;
                if (i == 0)
                {
                    model.Selected = true;
                    _lastSelected = model;
                }
                model.Question = LanguageManager.GetValue(_questions[i]);
            }
            CurrentQuestion = LanguageManager.GetValue(_questions[0]);
        }

        QuestionItem _lastSelected;
        
        /// <summary>
        /// Tapping the current question only clears the collection selection. Any other question
        /// swaps the Selected flags, becomes CurrentQuestion and closes the dropdown.
        /// </summary>
        void OnItemSelected(UIBinding.ItemContext item)
        {
            QuestionItem questionItem = item as QuestionItem;
            if (questionItem == _lastSelected)
            {
                ItemList.SelectedItem = null;
                return;
            }

            questionItem.Selected = true;
            CurrentQuestion = questionItem.Question;
            ItemList.SelectedItem = null;

            if (_lastSelected != null)
            {
                _lastSelected.Selected = false;
            }
            _lastSelected = questionItem;
            DropVisible = false;
        }

        public void OnTapQuestions()
        {
            DropVisible = true;
        }

        public void OnTapPackUp()
        {
            DropVisible = false;
        }

        /// <summary>
        /// Checks run in order: email trimmed and non-empty, email matching EmailRegex, then detail
        /// trimmed and non-empty. Each failure shows its tip and stops. Input stays disabled until
        /// the request callback turns it back on.
        /// </summary>
        public void OnTapCommit()
        {
	        CommonUsedEmail = CommonUsedEmail.Trim();
	        if (string.IsNullOrEmpty(CommonUsedEmail))
	        {
		        MonoSingletonAC<TipsMgr>.Inst.Create("EmptyEmailAccount");
		        return;
	        }
	        if (!Dravinix.RegexPools.EmailRegex.IsMatch(CommonUsedEmail))
	        {
		        MonoSingletonAC<TipsMgr>.Inst.Create("IncorrectEmailFormat");
		        return;
	        }
	        
	        Detail = Detail.Trim();
	        if(string.IsNullOrEmpty(Detail))
	        {
		        MonoSingletonAC<TipsMgr>.Inst.Create("DescribeYourReqestTip");
		        return;
	        }
	        
            PageHepler.InputEnabled = false;
            AsyncJsonRPC.Request("OALogic:SendTicket", new object[] { CurrentQuestion, Detail, CommonUsedEmail })
                .OnRequestCompleted((JsonRPCResult t) =>
                {
                    PageHepler.InputEnabled = true;
                    if (t.Success)
                    {
                        ResetOA(true);
	                    return;
                    }

                    // This code gets the repeat-request tip; every other failure shows
                    // SubmissionFailed.
                    if (t.Code == -50801)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("RepeatRequestTip");
                        return;
                    }

                    MonoSingletonAC<TipsMgr>.Inst.Create("SubmissionFailed");
                });
        }

        public void OnTapThanks()
        {
            ResetOA(false);
        }

        /// <summary>
        /// Clears both fields and sets Complete. A successful commit passes true; the thanks tap
        /// and dismiss pass false.
        /// </summary>
        void ResetOA(bool complete)
        {
            Detail = string.Empty;
            CommonUsedEmail = string.Empty;
            Complete = complete;
        }

        public override void OnDismiss(bool destroyed)
        {
            ResetOA(false);
            ItemList.OnItemSelect -= OnItemSelected;
            base.OnDismiss(destroyed);
        }
        
        public override void OnDestroy()
        {
	        base.OnDestroy();
	        // Clearing the static reference makes Editing false once the page is destroyed.
	        _instance = null;
        }
    }
}
