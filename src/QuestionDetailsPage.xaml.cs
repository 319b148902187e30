/*
 * Shows one question of a TestModel and moves through the test by pushing a new instance of this
 * page for each index, handing the same TestModel on so that CurrentIndex and Answears carry over.
 * In practice mode (AllQuestions) the constructor first restores a saved run for the same category
 * and then writes the model back as JSON through ISaveAndLoad. Choosing an answer goes through
 * SetAnswerButton, which keeps the chosen button's text in _answer. The Next tap checks that
 * answer against CorrectAnswer in practice mode and records it in Answears in exam mode. The End
 * tap leads to ExamSummaryPage or pops the page.
 */
using Newtonsoft.Json;
using SOLNONEX.Firearm.Enums;
using SOLNONEX.Firearm.Interfaces;
using SOLNONEX.Firearm.Models;
using SOLNONEX.Firearm.Models.ViewModels;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLNONEX.Firearm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionDetailsPage : ContentPage
    {
        /// <summary>
        /// Test state for this page; the reference is passed to the next or previous page, which
        /// mutates the same CurrentIndex and Answears.
        /// </summary>
        private TestModel _test;
        /// <summary>
        /// Text of the selected answer button, or null while nothing is selected; compared against
        /// "A" to "D" and against CorrectAnswer.
        /// </summary>
        private string _answer;

        /// <summary>
        /// Keeps a single instance of this page on the stack: NavigationStack is ordered from the
        /// bottom, so FirstOrDefault finds the older copy. For example, [Menu, Q0, Q1] becomes
        /// [Menu, Q1] when Q1 appears, so Back and PopAsync return past all the questions.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            var existingPages = Navigation.NavigationStack.Where(entry => entry.GetType() == this.GetType()).ToList();
            if (existingPages.Count > 1)
            {
                var pageToRemove = existingPages.FirstOrDefault();
                if (pageToRemove != null)
                    Navigation.RemovePage(pageToRemove);
            }
        }

        /// <summary>
        /// Chooses the async or sync load based on IsAcync and deserializes the whole TestModel,
        /// including CurrentIndex and Answears, from "TestHistory.data".
        /// </summary>
        private async Task<TestModel> GetTestHistory()
        {
            if (DependencyService.Get<ISaveAndLoad>().IsAcync())
                return JsonConvert.DeserializeObject<TestModel>(await DependencyService.Get<ISaveAndLoad>().LoadTextAsync("TestHistory.data"));
            else
                return JsonConvert.DeserializeObject<TestModel>(DependencyService.Get<ISaveAndLoad>().LoadText("TestHistory.data"));
        }

        /// <summary>
        /// Writes the whole TestModel as JSON to the same file that GetTestHistory reads, picking
        /// the async or sync save in the same way.
        /// </summary>
        private async Task SetTestHistory(TestModel test)
        {
            if (DependencyService.Get<ISaveAndLoad>().IsAcync())
                await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("TestHistory.data", JsonConvert.SerializeObject(test));
            else
                DependencyService.Get<ISaveAndLoad>().SaveText("TestHistory.data", JsonConvert.SerializeObject(test));
        }

        public QuestionDetailsPage(TestModel model)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            _test = model;
            // The work runs inside Task.Run and is blocked on with Wait, so _test is settled
            // before BindingContext is taken from it below. The awaits inside also do not need the
            // UI thread, which the Wait is holding.
            if (_test.Version == TestVersionType.AllQuestions)
            {
                // Przywrócenie historii tesetu dla kategorii (jeśli istnieje rozpoczęty nowy, zostanie zastąpiony starym)
                Task.Run(async () =>
                {
                    var testHistory = await GetTestHistory();
                    // A saved run replaces the new one only when the new run starts at index 0 and
                    // both runs begin with a question of the same MasterCategory. Example: the
                    // page at index 6 saved CurrentIndex 6. Reopening that category at index 0
                    // then loads the saved model and shows question 7. After a swap, _test is no
                    // longer the object the caller passed in.
                    if (model.CurrentIndex == 0 && testHistory != null && testHistory.Questions[0].MasterCategory == model.Questions[0].MasterCategory)
                        _test = testHistory;

                    // Saves on every page construction, so the file follows the index of the page
                    // being shown. Next increments CurrentIndex before building the next page.
                    await SetTestHistory(_test);
                }).Wait();
            }

            // The current question's view model; the later casts to QuestionsViewModel depend on
            // this.
            BindingContext = _test.Questions[_test.CurrentIndex];

            // Przywrócenie wcześniejszej odpowiedzi
            if (_test.Answears.Count > _test.CurrentIndex && !string.IsNullOrEmpty(_test.Answears[_test.CurrentIndex]))
            {
                // Any stored value other than A, B or C falls through to the D handler. The
                // handler then overwrites _answer with that button's Text and highlights the
                // button.
                this._answer = _test.Answears[_test.CurrentIndex];
                if (_answer == "A")
                    AnswerAButton_Clicked(null, null);
                else if (_answer == "B")
                    AnswerBButton_Clicked(null, null);
                else if (_answer == "C")
                    AnswerCButton_Clicked(null, null);
                else
                    AnswerDButton_Clicked(null, null);
            }                

            // The title shows a 1-based position over the question count; CurrentIndex 4 of 20
            // questions gives "(5/20)". The button checks below use Range instead.
            if (_test.Version == TestVersionType.AllQuestions)
                lblTitle.Text = string.Format("ĆWICZENIA ({0}/{1})", _test.CurrentIndex + 1, _test.Questions.Count);
            else
                lblTitle.Text = string.Format("EGZAMIN ({0}/{1})", _test.CurrentIndex + 1, _test.Questions.Count);

            // The alternate previous image is shown on the first question and on every exam
            // question.
            if (_test.CurrentIndex == 0 || _test.Version == TestVersionType.Exam)
                prevImage.Source = ImageSource.FromResource("SOLNONEX.Firearm.Assets.button_standard_prev.png", typeof(App).GetTypeInfo().Assembly);

            // On the last practice question (index Range - 1, e.g. 9 when Range is 10), the next
            // button is relabelled as the check step.
            if (_test.CurrentIndex == _test.Range - 1 && _test.Version == TestVersionType.AllQuestions)
            {
                nextImage.Source = ImageSource.FromResource("SOLNONEX.Firearm.Assets.button_standard.png", typeof(App).GetTypeInfo().Assembly);
                lblNext.Text = "SPRAWDŹ";
            }

            if (_test.CurrentIndex == _test.Range - 1 && _test.Version == TestVersionType.Exam)
                nextImage.Source = ImageSource.FromResource("SOLNONEX.Firearm.Assets.button_standard_prev.png", typeof(App).GetTypeInfo().Assembly);

            var backTapGesture = new TapGestureRecognizer();
            backTapGesture.Tapped += async (s, e) => {
                await Navigation.PopAsync();
            };
            BackButton.GestureRecognizers.Add(backTapGesture);

            EndButton.FontSize = (int)Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            var prevTapGesture = new TapGestureRecognizer();
            prevTapGesture.Tapped += async (s, e) =>
            {
                // Going back is possible only from index 1 or higher.
                if (_test.CurrentIndex - 1 >= 0)
                {
                    if (_test.Version == TestVersionType.Exam || _test.Version == TestVersionType.Exam)
                    {
                        // Appends when Answears has not yet reached this index, otherwise
                        // overwrites the stored answer in place.
                        if (_test.Answears.Count <= _test.CurrentIndex)
                            _test.Answears.Add(_answer);
                        else
                            _test.Answears[_test.CurrentIndex] = _answer;
                    }
                     
                    // Decrements the shared index, then pushes a fresh page for it. That page's
                    // OnAppearing removes this one.
                    _test.CurrentIndex--;
                    await Navigation.PushAsync(new QuestionDetailsPage(_test));
                }                   
            };
            PrevButton.GestureRecognizers.Add(prevTapGesture);

            var nextTapGesture = new TapGestureRecognizer();
            nextTapGesture.Tapped += async (s, e) => {
                // In an exam, Next works up to index Range - 2 (8 when Range is 10), so from the
                // last exam question only End moves on. In practice it works for every index below
                // Range.
                if ((_test.CurrentIndex + 2 <= _test.Range && _test.Version == TestVersionType.Exam)
                    || (_test.CurrentIndex + 1 <= _test.Range && _test.Version == TestVersionType.AllQuestions))
                {
                    // With no selection this block is skipped, and the alert at the end of the
                    // handler asks for an answer.
                    if (!string.IsNullOrEmpty(_answer))
                    {
                        // In practice mode only the correct answer moves forward; in an exam any
                        // answer does.
                        if (_answer == (this.BindingContext as QuestionsViewModel).CorrectAnswer
                            || _test.Version == TestVersionType.Exam)
                        {
                            if (_test.Version == TestVersionType.Exam)
                            {
                                if (_test.Answears.Count <= _test.CurrentIndex)
                                    _test.Answears.Add(_answer);
                                else
                                    _test.Answears[_test.CurrentIndex] = _answer;
                            }
                            else
                            {
                                // Practice mode: the accepted answer turns green and the other
                                // buttons reset to silver before the next page is pushed.
                                if (_answer == "A")
                                    AnswerAButton.BackgroundColor = Color.DarkGreen;
                                else
                                    AnswerAButton.BackgroundColor = Color.Silver;

                                if (_answer == "B")
                                    AnswerBButton.BackgroundColor = Color.DarkGreen;
                                else
                                    AnswerBButton.BackgroundColor = Color.Silver;

                                if (_answer == "C")
                                    AnswerCButton.BackgroundColor = Color.DarkGreen;
                                else
                                    AnswerCButton.BackgroundColor = Color.Silver;

                                if (_answer == "D")
                                    AnswerDButton.BackgroundColor = Color.DarkGreen;
                                else
                                    AnswerDButton.BackgroundColor = Color.Silver;
                            }

                            // On the last practice question the increment overshoots (9 becomes 10
                            // with Range 10), so it is undone and the page stays on screen with
                            // the green answer.
                            _test.CurrentIndex++;
                            if (_test.CurrentIndex < _test.Range)
                                await Navigation.PushAsync(new QuestionDetailsPage(_test));
                            else
                                _test.CurrentIndex--;

                            return;
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(_answer))
                                return;

                            // Wrong practice answer: the chosen button turns red and the rest
                            // reset to silver. The correct one is then painted green, which
                            // overrides the red if they are the same button.
                            if (_answer == "A")
                                AnswerAButton.BackgroundColor = Color.Red;
                            else
                                AnswerAButton.BackgroundColor = Color.Silver;

                            if (_answer == "B")
                                AnswerBButton.BackgroundColor = Color.Red;
                            else
                                AnswerBButton.BackgroundColor = Color.Silver;

                            if (_answer == "C")
                                AnswerCButton.BackgroundColor = Color.Red;
                            else
                                AnswerCButton.BackgroundColor = Color.Silver;

                            if (_answer == "D")
                                AnswerDButton.BackgroundColor = Color.Red;
                            else
                                AnswerDButton.BackgroundColor = Color.Silver;

                            if ((this.BindingContext as QuestionsViewModel).CorrectAnswer == "A")
                                AnswerAButton.BackgroundColor = Color.DarkGreen;

                            if ((this.BindingContext as QuestionsViewModel).CorrectAnswer == "B")
                                AnswerBButton.BackgroundColor = Color.DarkGreen;

                            if ((this.BindingContext as QuestionsViewModel).CorrectAnswer == "C")
                                AnswerCButton.BackgroundColor = Color.DarkGreen;

                            if ((this.BindingContext as QuestionsViewModel).CorrectAnswer == "D")
                                AnswerDButton.BackgroundColor = Color.DarkGreen;

                            await DisplayAlert("Informacja", "Zaznacz prawidłową odpowiedź.", "OK");
                            return;
                        }
                    }
                }
                // Reached when the range gate fails or nothing is selected; an alert appears only
                // in the second case.
                if (string.IsNullOrEmpty(_answer))
                    await DisplayAlert("Informacja", "Zaznacz A, B lub C.", "OK");
            };
            NextButton.GestureRecognizers.Add(nextTapGesture);

            var endTapGesture = new TapGestureRecognizer();
            endTapGesture.Tapped += async (s, e) => {
                // With exactly 9 stored answers, the current selection is stored too before the
                // summary opens. Example: Next recorded indices 0 to 8, and on index 9 End adds
                // the tenth. With 10 stored answers the summary opens directly. In practice mode,
                // or with any other count, End just pops this page.
                if (_test.Version == TestVersionType.Exam && _test.Answears.Count == 9)
                {
                    if (!string.IsNullOrEmpty(_answer))
                    {
                        if (_test.Answears.Count <= _test.CurrentIndex)
                            _test.Answears.Add(_answer);
                        else
                            _test.Answears[_test.CurrentIndex] = _answer;

                        await Navigation.PushAsync(new ExamSummaryPage(_test));
                    }
                    else
                    {
                        await DisplayAlert("Informacja", "Zaznacz A, B lub C.", "OK");
                    }
                }
                else if (_test.Version == TestVersionType.Exam && _test.Answears.Count == 10)
                {
                    await Navigation.PushAsync(new ExamSummaryPage(_test));
                }
                else
                {
                    await Navigation.PopAsync();
                }
            };
            EndButton.GestureRecognizers.Add(endTapGesture);

            // Tapping an answer's label selects it the same way as tapping its button.
            var labelAGesture = new TapGestureRecognizer();
            labelAGesture.Tapped += (s, e) => {
                AnswerAButton_Clicked(null, null);
            };
            lblA.GestureRecognizers.Add(labelAGesture);

            var labelBGesture = new TapGestureRecognizer();
            labelBGesture.Tapped += (s, e) => {
                AnswerBButton_Clicked(null, null);
            };
            lblB.GestureRecognizers.Add(labelBGesture);

            var labelCGesture = new TapGestureRecognizer();
            labelCGesture.Tapped += (s, e) => {
                AnswerCButton_Clicked(null, null);
            };
            lblC.GestureRecognizers.Add(labelCGesture);

            var labelDGesture = new TapGestureRecognizer();
            labelDGesture.Tapped += (s, e) => {
                AnswerDButton_Clicked(null, null);
            };
            lblD.GestureRecognizers.Add(labelDGesture);

            var openWWWGesture = new TapGestureRecognizer();
            // Opens the fixed URI through the platform's default handler.
            openWWWGesture.Tapped += (s, e) => {
                Device.OpenUri(new Uri("http://www.klub-strzelecki.example/"));
            };
            generalWWWButton.GestureRecognizers.Add(openWWWGesture);

            // Zamaskowanie pustych odpowiedzi
            if (string.IsNullOrEmpty((this.BindingContext as QuestionsViewModel).AnswerA))
                HideAnswer(AnswerAButton, lblA);
            if (string.IsNullOrEmpty((this.BindingContext as QuestionsViewModel).AnswerB))
                HideAnswer(AnswerBButton, lblB);
            if (string.IsNullOrEmpty((this.BindingContext as QuestionsViewModel).AnswerC))
                HideAnswer(AnswerCButton, lblC);
            if (string.IsNullOrEmpty((this.BindingContext as QuestionsViewModel).AnswerD))
                HideAnswer(AnswerDButton, lblD);
        }

        /// <summary>
        /// Hides both the button and its label so an empty option can neither be seen nor tapped.
        /// </summary>
        void HideAnswer(Button button, Label lbl)
        {
            button.IsVisible = false;
            lbl.IsVisible = false;
        }

        /// <summary>
        /// Stores the button's Text as the answer, so the answer comparisons depend on the button
        /// texts being "A" to "D". Resetting all four buttons to silver also clears any red or
        /// green left from an earlier check before the selection is marked.
        /// </summary>
        void SetAnswerButton(Button button)
        {
            _answer = button.Text;

            AnswerAButton.BackgroundColor = Color.Silver;
            AnswerBButton.BackgroundColor = Color.Silver;
            AnswerCButton.BackgroundColor = Color.Silver;
            AnswerDButton.BackgroundColor = Color.Silver;

            button.BackgroundColor = Color.DarkGoldenrod;
        }

        /// <summary>
        /// The handlers ignore sender and args, which is why the constructor and the label taps
        /// call them with null. Each one acts on its own named button.
        /// </summary>
        void AnswerAButton_Clicked(object sender, EventArgs e)
        {
            Button button = AnswerAButton;
            if (button != null)
                SetAnswerButton(button);
        }

        void AnswerBButton_Clicked(object sender, EventArgs e)
        {
            Button button = AnswerBButton;
            if (button != null)
                SetAnswerButton(button);
        }

        void AnswerCButton_Clicked(object sender, EventArgs e)
        {
            Button button = AnswerCButton;
            if (button != null)
                SetAnswerButton(button);
        }

        void AnswerDButton_Clicked(object sender, EventArgs e)
        {
            Button button = AnswerDButton;
            if (button != null)
                SetAnswerButton(button);
        }
    }
}
