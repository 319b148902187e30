/*
 * Lets the user pick, for the test kind given to the constructor, between browsing every question
 * by category and a ten-question exam, and lets them refresh the question sets stored on the
 * device. Each of the five question sets is kept in its own JSON file, read and written through
 * the ISaveAndLoad dependency service. The Get*Questions methods read one file; when the file is
 * missing or holds no list, they download that set with the token in App.Token, save it and read
 * it back. Tap handlers wired in the constructor load the sets, then push CategoriesPage or
 * QuestionDetailsPage with a TestModel, showing LoaderView while they work. DoUpdate downloads all
 * five sets and overwrites their files.
 */
namespace SOLNONEX.Firearm
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using System.IO;

	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	using SOLNONEX.Firearm.Services.Web;
	using SOLNONEX.Firearm.Models;
	using SOLNONEX.Firearm.Models.ViewModels;
	using SOLNONEX.Firearm.Interfaces;
	using SOLNONEX.Firearm.Enums;

	using Newtonsoft.Json;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TestVersionSelectorPage : ContentPage
	{
		/// <summary>
		/// Computed in OnSizeAllocated from the page width; the page sets itself as its own binding
		/// context so bindings can reach this value.
		/// </summary>
		public double IconSize { get; set; }


		private QuestionsWebService _questionsWebService;
		/// <summary>
		/// Fixed for the life of the page; it picks the title and decides which question set each
		/// tap handler passes on.
		/// </summary>
		private TestKindType _testKind;
		private AccountWebService _accountWebService;

		/// <summary>
		/// Static so every instance of the page draws from one generator, which is seeded once
		/// rather than once per page.
		/// </summary>
		private static Random rng = new Random();


		public TestVersionSelectorPage(TestKindType testKind)
		{
			
			InitializeComponent();

			// The loader is shown from construction on and is hidden in OnAppearing.
			LoaderView.IsVisible = true;
			_questionsWebService = new QuestionsWebService();
			_accountWebService = new AccountWebService();

			_testKind = testKind;

			// Any kind not matched by these branches, including the PZSS kind the tap handlers
			// treat as their default, gets the last title.
			if(_testKind == TestKindType.Collectors)
			{
				lblTitle.Text = "POZWOLENIA KOLEKCJONERSKIE";
			} 
			else if(_testKind == TestKindType.PZL)
			{
				lblTitle.Text = "PZŁ";
			}
			else if(_testKind == TestKindType.PPP)
			{
				lblTitle.Text = "OCHRONA OSÓB I MIENIA";
			}
			else if(_testKind == TestKindType.PS)
			{
				lblTitle.Text = "PROWADZĄCY STRZELANIE";
			}
			else
			{
				lblTitle.Text = "PATENT STRZELECKI";
			}

			// The page hides the system navigation bar, so BackButton's tap handler is the in-page
			// way back.
			NavigationPage.SetHasNavigationBar(this, false);

			var BackButtonGestureRecognizer = new TapGestureRecognizer();
			BackButtonGestureRecognizer.Tapped += async (s, e) =>
			{
				await Navigation.PopAsync();
			};
			BackButton.GestureRecognizers.Add(BackButtonGestureRecognizer);

			var learningGestureRecognizer = new TapGestureRecognizer();
			// Opens the learning mode. Without a token the user is sent to MainPage and nothing is
			// loaded.
			learningGestureRecognizer.Tapped += async (s, e) =>
			{
				if(App.Token == null)
				{
					await Navigation.PushAsync(new MainPage());
				}
				else
				{
					LoaderView.IsVisible = true;
					try
					{
						// All five sets are loaded before the branch, and each one is downloaded
						// and saved if its file is missing. Any exception thrown while loading or
						// downloading any of them goes to the catch below.
						var questions = await GetCollectorsQuestions();
						var questionsPZSS = await GetPZSSQuestions();
						var questionsPZL = await GetPZLQuestions();
						var questionsPPP = await GetPPPQuestions();
						var questionsPS = await GetPSQuestions();


						if(_testKind == TestKindType.Collectors)
						{
							// Learning mode gets the whole set in stored order, starting at index
							// 0, with Range equal to the number of questions. The categories list
							// is fetched from the web service on each tap.
							await Navigation.PushAsync(new CategoriesPage(new TestModel()
							{
								CurrentIndex = 0, 
								Questions = questions, 
								Range = questions.Count, 
								Version = TestVersionType.AllQuestions
							}, _testKind, _testKind == TestKindType.Collectors ? await _questionsWebService.FindCollectorsPermissionQuestionsCategories(App.Token.access_token) : await _questionsWebService.FindPzssquestionsCategories(App.Token.access_token)));
						}
						else if(_testKind == TestKindType.PZL)
						{
							// Same shape as the collectors branch, with the PZL set and its
							// categories.
							await Navigation.PushAsync(new CategoriesPage(new TestModel()
							{
								CurrentIndex = 0, 
								Questions = questionsPZL, 
								Range = questionsPZL.Count, 
								Version = TestVersionType.AllQuestions
							}, _testKind, await _questionsWebService.FindPZLQuestionsCategories(App.Token.access_token)));
						}
						else if(_testKind == TestKindType.PPP)
						{
							//none here yet. will display info
							await DisplayAlert("Informacja", "Baza pytań w trakcie opracowywania.", "OK");
						}
						else if(_testKind == TestKindType.PS)
						{
							// Same shape as the collectors branch, with the PS set and its
							// categories.
							await Navigation.PushAsync(new CategoriesPage(new TestModel()
							{
								CurrentIndex = 0, 
								Questions = questionsPS, 
								Range = questionsPS.Count, 
								Version = TestVersionType.AllQuestions
							}, _testKind, await _questionsWebService.FindPsQuestionsCategories(App.Token.access_token)));
						}
						else //pzss questions
						{
							// Default branch. It passes copies made by ConvertPZSSQuestions; Range
							// uses the count of the original list, which matches the copy because
							// the conversion maps one to one.
							await Navigation.PushAsync(new CategoriesPage(new TestModel()
							{
								CurrentIndex = 0, 
								Questions = ConvertPZSSQuestions(questionsPZSS), 
								Range = questionsPZSS.Count, 
								Version = TestVersionType.AllQuestions
							}, _testKind, _testKind == TestKindType.Collectors ? await _questionsWebService.FindCollectorsPermissionQuestionsCategories(App.Token.access_token) : await _questionsWebService.FindPzssquestionsCategories(App.Token.access_token))
							);
						}
					}
					catch(Exception)
					{
						// Reached when any load, download, categories call or push throws. The
						// error alert replaces navigation.
						await DisplayAlert("Uwaga", "Nie udało się pobrać pytań.", "OK");
					}
					// Runs only after the pushed page's PushAsync completes, or after the alert
					// when a download or a save failed.
					LoaderView.IsVisible = false;
				}
			};
			TestType1Button.GestureRecognizers.Add(learningGestureRecognizer);

			var testGestureRecognizer = new TapGestureRecognizer();
			// Opens the exam mode and follows the same token check and loading steps as the
			// learning handler.
			testGestureRecognizer.Tapped += async (s, e) =>
			{
				if(App.Token == null)
				{
					await Navigation.PushAsync(new MainPage());
				}
				else
				{
					LoaderView.IsVisible = true;

					try
					{
						var questions = await GetCollectorsQuestions();
						var questionsPZSS = await GetPZSSQuestions();
						var questionsPZL = await GetPZLQuestions();
						var questionsPPP = await GetPPPQuestions();
						var questionsPS = await GetPSQuestions();

						if(_testKind == TestKindType.Collectors)
						{
							// Shuffles the freshly loaded list in place. Take(10) then yields the
							// first ten of that order, so no question appears twice in one exam.
							Shuffle<QuestionsViewModel>(questions);
							await Navigation.PushAsync(new QuestionDetailsPage(new TestModel()
							{
								CurrentIndex = 0,
								Questions = questions.Take(10).ToList(),
								Range = 10,
								Version = TestVersionType.Exam
							}));
						}
						else if(_testKind == TestKindType.PZL)
						{
							// Same pattern as the collectors exam, using the PZL set.
							Shuffle<QuestionsViewModel>(questionsPZL);
							await Navigation.PushAsync(new QuestionDetailsPage(new TestModel()
							{
								CurrentIndex = 0,
								Questions = questionsPZL.Take(10).ToList(),
								Range = 10,
								Version = TestVersionType.Exam
							}));
						}
						else if(_testKind == TestKindType.PPP)
						{
							//none here yet. will display info
							await DisplayAlert("Informacja", "Baza pytań w trakcie opracowywania.", "OK");
						}
						else if(_testKind == TestKindType.PS)
						{
							// Same pattern as the collectors exam, using the PS set.
							Shuffle<QuestionsViewModel>(questionsPS);
							await Navigation.PushAsync(new QuestionDetailsPage(new TestModel()
							{
								CurrentIndex = 0,
								Questions = questionsPS.Take(10).ToList(),
								Range = 10,
								Version = TestVersionType.Exam
							}));
						}
						else //pzss questions
						{
							// The whole PZSS set is shuffled first, so only the ten taken
							// questions are copied by ConvertPZSSQuestions.
							Shuffle<QuestionsViewModel>(questionsPZSS);
							await Navigation.PushAsync(new QuestionDetailsPage(new TestModel()
							{
								CurrentIndex = 0,
								Questions = ConvertPZSSQuestions(questionsPZSS.Take(10).ToList()),
								Range = 10,
								Version = TestVersionType.Exam
							}));
						}
					}
					catch(Exception)
					{
						await DisplayAlert("Uwaga", "Nie udało się pobrać pytań.", "OK");
					}

					LoaderView.IsVisible = false;
				}
			};
			TestType2Button.GestureRecognizers.Add(testGestureRecognizer);

			var SyncButtonGestureRecognizer = new TapGestureRecognizer();
			// Manual refresh. It goes through the same token check, then runs DoUpdate, which
			// reports success or failure in its own alert.
			SyncButtonGestureRecognizer.Tapped += async (s, e) =>
			{
				if(App.Token == null)
				{
					await Navigation.PushAsync(new MainPage());
				}
				else
				{
					LoaderView.IsVisible = true;
					// DoUpdate catches its own exceptions, so the line below hides the loader on
					// success and on failure alike.
					await DoUpdate();
					LoaderView.IsVisible = false;
				}
			};
			SyncButton.GestureRecognizers.Add(SyncButtonGestureRecognizer);

			var generalWWWButtonGestureRecognizer = new TapGestureRecognizer();
			generalWWWButtonGestureRecognizer.Tapped += (s, e) =>
			{
				// Hands the address to the platform, which opens it outside the app.
				Device.OpenUri(new Uri("http://www.club.example/"));
			};
			generalWWWButton.GestureRecognizers.Add(generalWWWButtonGestureRecognizer);
		}

		/// <summary>
		/// Builds a new QuestionsViewModel for each input item and copies eight properties. Any
		/// other property of the copies keeps its default value, and the input list is left
		/// unchanged.
		/// </summary>
		private List<QuestionsViewModel> ConvertPZSSQuestions(List<QuestionsViewModel> pzssQuestions)
		{
			return pzssQuestions.Select(questions => new QuestionsViewModel()
			{
				AnswerA = questions.AnswerA,
				AnswerB = questions.AnswerB,
				AnswerC = questions.AnswerC,
				CorrectAnswer = questions.CorrectAnswer,
				Id = questions.Id,
				Question = questions.Question,
				Reason = questions.Reason,
				MasterCategory = questions.MasterCategory
			}).ToList();
		}

		private async Task<List<QuestionsViewModel>> GetCollectorsQuestionsWithUpdate()
		{
			try
			{
				return await GetCollectorsQuestions();
			}
			catch(FileNotFoundException)
			{
				await DoUpdate();
				return await GetCollectorsQuestions();
			}
		}

		private async Task<List<QuestionsViewModel>> GetPZSSQuestionsWithUpdate()
		{
			try
			{
				return await GetPZSSQuestions();
			}
			catch(FileNotFoundException)
			{
				await DoUpdate();
				return await GetPZSSQuestions();
			}
		}

		/// <summary>
		/// Downloads all five sets in sequence and serializes each one to JSON. Nothing is written
		/// until every download has succeeded, so a failed download leaves all five files as they
		/// were. A failure during the saves can leave some files updated and others not.
		/// </summary>
		private async Task DoUpdate()
		{
			LoaderView.IsVisible = true;

			// Any exception from the downloads or the saves is caught below, and the user is told
			// that the update failed instead of the success alert.
			try
			{
				var resultQuestions = await _questionsWebService.FindCollectorsPermissionQuestionsFullData(App.Token.access_token);
				var collectorsQuestions = JsonConvert.SerializeObject(resultQuestions);

				resultQuestions = await _questionsWebService.FindPZSSQuestionsFullData(App.Token.access_token);
				var pzssQuestions = JsonConvert.SerializeObject(resultQuestions);

				resultQuestions = await _questionsWebService.FindPZLQuestionsFullData(App.Token.access_token);
				var pzlQuestions = JsonConvert.SerializeObject(resultQuestions);

				resultQuestions = await _questionsWebService.FindPppQuestionsFullData(App.Token.access_token);
				var pppQuestions = JsonConvert.SerializeObject(resultQuestions);

				resultQuestions = await _questionsWebService.FindPSQuestionsFullData(App.Token.access_token);
				var psQuestions = JsonConvert.SerializeObject(resultQuestions);

				// Each save uses the async or the synchronous API according to IsAcync; the file
				// names match the ones the Get*Questions methods read.
				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("CollectorsPermissionQuestions.data", collectorsQuestions);
					await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("PZSSQuestions.data", pzssQuestions);
					await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("PZLQuestions.data", pzlQuestions);
					await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("PPPQuestions.data", pppQuestions);
					await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("PSQuestions.data", psQuestions);
				}
				else
				{
					DependencyService.Get<ISaveAndLoad>().SaveText("CollectorsPermissionQuestions.data", collectorsQuestions);
					DependencyService.Get<ISaveAndLoad>().SaveText("PZSSQuestions.data", pzssQuestions);
					DependencyService.Get<ISaveAndLoad>().SaveText("PZLQuestions.data", pzlQuestions);
					DependencyService.Get<ISaveAndLoad>().SaveText("PPPQuestions.data", pppQuestions);
					DependencyService.Get<ISaveAndLoad>().SaveText("PSQuestions.data", psQuestions);
				}

				await DisplayAlert("Informacja", "Baza danych została zaktualizowana.", "OK");
			}
			catch
			{
				await DisplayAlert("Uwaga", "Nie udało się zaktualizować bazy danych.", "OK");
			}

			LoaderView.IsVisible = false;
		}

		/// <summary>
		/// Returns the collectors set from CollectorsPermissionQuestions.data. A
		/// FileNotFoundException from the loader, or a null result from deserialization, sends
		/// control to the catch below, which rebuilds the file from the web service. Any other
		/// exception goes up to the caller.
		/// </summary>
		private async Task<List<QuestionsViewModel>> GetCollectorsQuestions()
		{
			try
			{
				List<QuestionsViewModel> questions = null;
				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					var json = await DependencyService.Get<ISaveAndLoad>().LoadTextAsync("CollectorsPermissionQuestions.data");
					// Deserializing empty or null content yields null rather than a list, which
					// the check below treats like a missing file.
					questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(json);
				}
				else
				{
					var json = DependencyService.Get<ISaveAndLoad>().LoadText("CollectorsPermissionQuestions.data");
					questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(json);				
				}
				// Throwing here lets a file with no list and a file that is not there at all share
				// one recovery path.
				if(questions == null) throw new FileNotFoundException();
				else return questions;
			}
			catch(FileNotFoundException)
			{
				// Needs a non-null App.Token; both tap handlers check it before calling.
				LoaderView.IsVisible = true;
				var resultQuestions = await _questionsWebService.FindCollectorsPermissionQuestionsFullData(App.Token.access_token);
				var json = JsonConvert.SerializeObject(resultQuestions);
				// Saves the downloaded data in the same JSON form DoUpdate writes.
				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("CollectorsPermissionQuestions.data", json);
				}
				else
				{
					DependencyService.Get<ISaveAndLoad>().SaveText("CollectorsPermissionQuestions.data", json);
				}
				LoaderView.IsVisible = false;

				// Reads the file back instead of returning the downloaded objects, so the caller
				// gets exactly what the file now holds.
				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					var jsonLoad = await DependencyService.Get<ISaveAndLoad>().LoadTextAsync("CollectorsPermissionQuestions.data");
					var questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(jsonLoad);
					return questions;					
				}
				else
				{
					var jsonLoad = DependencyService.Get<ISaveAndLoad>().LoadText("CollectorsPermissionQuestions.data");
					var questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(jsonLoad);
					return questions;
				}

			}
		}

		//pzss

		private async Task<List<QuestionsViewModel>> GetPZSSQuestions()
		{
			// Same read, check and download-and-save pattern as GetCollectorsQuestions, applied to
			// PZSSQuestions.data and the PZSS download.
			try
			{
				List<QuestionsViewModel> questions = null;
				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					var json = await DependencyService.Get<ISaveAndLoad>().LoadTextAsync("PZSSQuestions.data");
					questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(json);
				}
				else
				{
					var json = DependencyService.Get<ISaveAndLoad>().LoadText("PZSSQuestions.data");
					questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(json);				
				}
				if(questions == null) throw new FileNotFoundException();
				else return questions;
			}
			catch(FileNotFoundException)
			{
				LoaderView.IsVisible = true;
				var resultQuestions = await _questionsWebService.FindPZSSQuestionsFullData(App.Token.access_token);
				var json = JsonConvert.SerializeObject(resultQuestions);
				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("PZSSQuestions.data", json);
				}
				else
				{
					DependencyService.Get<ISaveAndLoad>().SaveText("PZSSQuestions.data", json);
				}
				LoaderView.IsVisible = false;

				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					var jsonLoad = await DependencyService.Get<ISaveAndLoad>().LoadTextAsync("PZSSQuestions.data");
					var questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(jsonLoad);
					return questions;					
				}
				else
				{
					var jsonLoad = DependencyService.Get<ISaveAndLoad>().LoadText("PZSSQuestions.data");
					var questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(jsonLoad);
					return questions;
				}

			}
		}



		//PS

		private async Task<List<QuestionsViewModel>> GetPSQuestions()
		{
			// Same pattern as GetCollectorsQuestions, applied to PSQuestions.data and the PS
			// download.
			try
			{
				List<QuestionsViewModel> questions = null;
				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					var json = await DependencyService.Get<ISaveAndLoad>().LoadTextAsync("PSQuestions.data");
					questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(json);
				}
				else
				{
					var json = DependencyService.Get<ISaveAndLoad>().LoadText("PSQuestions.data");
					questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(json);				
				}
				if(questions == null) throw new FileNotFoundException();
				else return questions;
			}
			catch(FileNotFoundException)
			{
				LoaderView.IsVisible = true;
				var resultQuestions = await _questionsWebService.FindPSQuestionsFullData(App.Token.access_token);
				var json = JsonConvert.SerializeObject(resultQuestions);
				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("PSQuestions.data", json);
				}
				else
				{
					DependencyService.Get<ISaveAndLoad>().SaveText("PSQuestions.data", json);
				}
				LoaderView.IsVisible = false;

				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					var jsonLoad = await DependencyService.Get<ISaveAndLoad>().LoadTextAsync("PSQuestions.data");
					var questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(jsonLoad);
					return questions;					
				}
				else
				{
					var jsonLoad = DependencyService.Get<ISaveAndLoad>().LoadText("PSQuestions.data");
					var questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(jsonLoad);
					return questions;
				}

			}
		}

		//pzl

		private async Task<List<QuestionsViewModel>> GetPZLQuestions()
		{
			// Same pattern as GetCollectorsQuestions, applied to PZLQuestions.data and the PZL
			// download.
			try
			{
				List<QuestionsViewModel> questions = null;
				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					var json = await DependencyService.Get<ISaveAndLoad>().LoadTextAsync("PZLQuestions.data");
					questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(json);
				}
				else
				{
					var json = DependencyService.Get<ISaveAndLoad>().LoadText("PZLQuestions.data");
					questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(json);				
				}
				if(questions == null) throw new FileNotFoundException();
				else return questions;
			}
			catch(FileNotFoundException)
			{
				LoaderView.IsVisible = true;
				var resultQuestions = await _questionsWebService.FindPZLQuestionsFullData(App.Token.access_token);
				var json = JsonConvert.SerializeObject(resultQuestions);
				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("PZLQuestions.data", json);
				}
				else
				{
					DependencyService.Get<ISaveAndLoad>().SaveText("PZLQuestions.data", json);
				}
				LoaderView.IsVisible = false;

				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					var jsonLoad = await DependencyService.Get<ISaveAndLoad>().LoadTextAsync("PZLQuestions.data");
					var questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(jsonLoad);
					return questions;					
				}
				else
				{
					var jsonLoad = DependencyService.Get<ISaveAndLoad>().LoadText("PZLQuestions.data");
					var questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(jsonLoad);
					return questions;
				}

			}
		}

		/// <summary>
		/// Same pattern as GetCollectorsQuestions, applied to PPPQuestions.data and the PPP
		/// download. The tap handlers load this set even though the PPP branches only show an
		/// alert.
		/// </summary>
		private async Task<List<QuestionsViewModel>> GetPPPQuestions()
		{
			try
			{
				List<QuestionsViewModel> questions = null;
				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					var json = await DependencyService.Get<ISaveAndLoad>().LoadTextAsync("PPPQuestions.data");
					questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(json);
				}
				else
				{
					var json = DependencyService.Get<ISaveAndLoad>().LoadText("PPPQuestions.data");
					questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(json);				
				}
				if(questions == null) throw new FileNotFoundException();
				else return questions;
			}
			catch(FileNotFoundException)
			{
				LoaderView.IsVisible = true;
				var resultQuestions = await _questionsWebService.FindPppQuestionsFullData(App.Token.access_token);
				var json = JsonConvert.SerializeObject(resultQuestions);
				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("PPPQuestions.data", json);
				}
				else
				{
					DependencyService.Get<ISaveAndLoad>().SaveText("PPPQuestions.data", json);
				}
				LoaderView.IsVisible = false;

				if(DependencyService.Get<ISaveAndLoad>().IsAcync())
				{
					var jsonLoad = await DependencyService.Get<ISaveAndLoad>().LoadTextAsync("PPPQuestions.data");
					var questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(jsonLoad);
					return questions;					
				}
				else
				{
					var jsonLoad = DependencyService.Get<ISaveAndLoad>().LoadText("PPPQuestions.data");
					var questions = JsonConvert.DeserializeObject<List<QuestionsViewModel>>(jsonLoad);
					return questions;
				}

			}
		}



		/// <summary>
		/// Shuffles the list in place with the Fisher–Yates method, walking n down from the end.
		/// Each position gets an element chosen uniformly from the positions not yet fixed, so
		/// every order is equally likely. Lists of 0 or 1 elements are left as they are.
		/// </summary>
		private void Shuffle<T>(IList<T> list)  
		{  
    		int n = list.Count;  
    		while (n > 1) {  
       			n--;  
       			// Example with 3 items: n becomes 2 and k is drawn from 0..2, then swapped into
       			// index 2. Next n becomes 1 and k is drawn from 0..1, then swapped into index 1.
       			// The loop stops at n = 1.
       			int k = rng.Next(n + 1);  
       			T value = list[k];  
       			list[k] = list[n];  
       			list[n] = value;  
    		}  
		}

		/// <summary>
		/// Hides the loader each time the page appears, which covers the loader turned on in the
		/// constructor and the return from a pushed page.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			LoaderView.IsVisible = false;
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			// The width is reduced by 88 and split into two columns. Example: width 400 gives 156,
			// capped to 140 (120 on UWP); width 300 gives 106, which is below the cap and used as
			// is.
			var gridWidth = (width - 88)/2;

			IconSize = (gridWidth > (Device.RuntimePlatform == Device.UWP ? 120 : 140)) ? (Device.RuntimePlatform == Device.UWP ? 120 : 140) : gridWidth;

			// Assigned after IconSize is computed, so bindings on the page resolve against the
			// page itself.
			this.BindingContext = this;
		}
	}
}
