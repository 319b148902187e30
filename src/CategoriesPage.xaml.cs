/*
 * Shows one button per question category of a test, plus a button that clears the saved test
 * history. The constructor stores the test, its kind and the category list, and wires the back and
 * web buttons. OnAppearing builds the category buttons once, ordered by each category's number,
 * with the loader shown meanwhile. Tapping a category opens QuestionDetailsPage with a new
 * TestModel holding only that category's questions.
 */
using SOLNONEX.Firearm.Common;
using SOLNONEX.Firearm.Enums;
using SOLNONEX.Firearm.Interfaces;
using SOLNONEX.Firearm.Models.ViewModels;
using SOLNONEX.Firearm.Models;
using SOLNONEX.Firearm.Services.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLNONEX.Firearm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriesPage : ContentPage
    {
        private QuestionsWebService _questionsWebService = null;
        private TestModel _test;
        private TestKindType _type;
        /// <summary>
        /// Pairs of category name and optional number. The number only sets button order; with the
        /// default comparer, null numbers sort before any value.
        /// </summary>
        private List<KeyValuePair<string, int?>> _categories;
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs again whenever this page becomes visible, for example after
            // returning from QuestionDetailsPage. Without this check the buttons would be added a
            // second time.
            if (CategoriesList.Children.Count == 0)
            {
                LoaderView.IsVisible = true;

                var count = 0;

                foreach (var category in _categories.OrderBy(q => q.Value))
                {
                    // The running count gives the first three buttons the red image and every
                    // later one the standard image.
                    count++;

                    CustomButton btn = new CustomButton
                    {
                        FontSize = (int)Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                        Text = string.Format("{0} ({1})", category.Key, _test.Questions.Where(q => q.MasterCategory == category.Key).Count()),
                        ClassId = category.Key,
                        HeightRequest = 36,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ImageSource = count > 3 ? ImageSource.FromResource("SOLNONEX.Firearm.Assets.button_standard.png", typeof(App).GetTypeInfo().Assembly) : ImageSource.FromResource("SOLNONEX.Firearm.Assets.button_red.png", typeof(App).GetTypeInfo().Assembly),
                    };

                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += async (s, e) =>
                    {
                        // The sender is the button, since the recognizer is attached to it.
                        var btnSender = s as CustomButton;
                        var cat = btnSender.ClassId;
                        // The sub-test starts at index 0, keeps the original version, and its
                        // Range equals the number of questions filtered for the category.
                        var test = new TestModel()
                        {
                            CurrentIndex = 0,
                            Questions = _test.Questions.Where(q => q.MasterCategory == cat).ToList(),
                            Range = _test.Questions.Where(q => q.MasterCategory == cat).Count(),
                            Version = _test.Version
                        };

                        await Navigation.PushAsync(new QuestionDetailsPage(test));
                    };

                    btn.GestureRecognizers.Add(tapGestureRecognizer);

                    CategoriesList.Children.Add(btn);
                }

                CustomButton clearButton = new CustomButton
                {
                    FontSize = (int)Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                    Text = "Wyczyść Historię",
                    ClassId = "Wyczyść Historię",
                    HeightRequest = 36,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ImageSource = ImageSource.FromResource("SOLNONEX.Firearm.Assets.button_red.png", typeof(App).GetTypeInfo().Assembly),
                };

                var clearTapGestureRecognizer = new TapGestureRecognizer();
                clearTapGestureRecognizer.Tapped += async (s, e) =>
                {
                    // The platform storage service reports whether it works asynchronously. Either
                    // way, the history file is overwritten with an empty string.
                    if (DependencyService.Get<ISaveAndLoad>().IsAcync())
                        await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("TestHistory.data", "");
                    else
                        DependencyService.Get<ISaveAndLoad>().SaveText("TestHistory.data", "");


                    await DisplayAlert("Informacja", "Historia została usunięta.", "OK");
                };

                clearButton.GestureRecognizers.Add(clearTapGestureRecognizer);

                CategoriesList.Children.Add(clearButton);

                LoaderView.IsVisible = false;
            }
        }
        public CategoriesPage(TestModel model, TestKindType type, List<KeyValuePair<string, int?>> categories)
        {
            // Must run first, because it creates the named elements used below.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The loader stays visible until OnAppearing has built the button list.
            LoaderView.IsVisible = true;
            _categories = categories;
            _questionsWebService = new QuestionsWebService();

            lblTitle.Text = "KATEGORIE";

            _test = model;
            _type = type;

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                await Navigation.PopAsync();
            };

            BackButton.GestureRecognizers.Add(tapGestureRecognizer);

            var wwwTapGestureRecognizer = new TapGestureRecognizer();
            wwwTapGestureRecognizer.Tapped += (s, e) =>
            {
                // Opens the site in the device's external browser, outside the app's navigation
                // stack.
                Device.OpenUri(new Uri(@"http://www.club-portal.example/"));
            };

            generalWWWButton.GestureRecognizers.Add(wwwTapGestureRecognizer);
        }
    }
}
