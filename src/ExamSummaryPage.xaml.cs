/*
 * Builds the exam result screen from a finished TestModel. It counts the matching answers into the
 * score line and then adds two labels for each question: one with its number and text, and one
 * with the chosen and the correct letter, green when they match and red otherwise. Questions and
 * answers are paired by index, and tapping the back button pops this page.
 */
using System.Linq;
using SOLNONEX.Firearm.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLNONEX.Firearm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamSummaryPage : ContentPage
    {
        /// <summary>
        /// Counts the answers in Answears that equal their question's CorrectAnswer, and lists
        /// every question with the chosen and the correct letter.
        /// </summary>
        public ExamSummaryPage(TestModel test)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // A question whose index is past the end of Answears counts as wrong instead of
            // throwing; for example, 10 questions with 7 answers, 5 of them right, give "Wynik:
            // 5/10".
            var correct = test.Questions.Where((q, i) => i < test.Answears.Count && test.Answears[i] == q.CorrectAnswer).Count();
            lblScore.Text = string.Format("Wynik: {0}/{1}", correct, test.Questions.Count);

            for (var i = 0; i < test.Questions.Count; i++)
            {
                var question = test.Questions[i];
                // An unanswered question gets a null answer, which is printed as "-".
                var answer = i < test.Answears.Count ? test.Answears[i] : null;
                AnswersList.Children.Add(new Label
                {
                    Text = string.Format("{0}. {1}", i + 1, question.Question),
                    Style = (Style)Application.Current.Resources["NormalStyle"],
                    Margin = new Thickness(0, 10, 0, 0)
                });
                AnswersList.Children.Add(new Label
                {
                    Text = string.Format("Twoja odpowiedź: {0}, prawidłowa: {1}", answer ?? "-", question.CorrectAnswer),
                    TextColor = answer == question.CorrectAnswer ? Color.DarkGreen : Color.Red
                });
            }

            var backTap = new TapGestureRecognizer();
            backTap.Tapped += async (s, e) => {
                await Navigation.PopAsync();
            };
            BackButton.GestureRecognizers.Add(backTap);
        }
    }
}
