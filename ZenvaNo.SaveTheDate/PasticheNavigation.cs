/*
 * Keeps one page stack per tab root model and decides how a navigation request changes them: a
 * root model switches tabs and trims that tab to its root, while any other model is pushed onto
 * the current tab. NavigateResult reports whether a page was built or the shown stack changed, and
 * PageFactory builds pages by naming convention.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	public class NavigateResult
	{
		public NavigateResult(bool newPageCreated, bool stackChanged)
		{
			NewPageCreated = newPageCreated;
			StackChanged = stackChanged;
		}

		public bool NewPageCreated { get; }
		public bool StackChanged { get; }
	}

	public class PasticheNavigation
	{
		private readonly IPastichePageFactory _viewFactory;
		//  if changing the order of these, the BottomBar will need changing
		public Type[] RootTypes { get; } = {
			typeof(HomePageModel),
			typeof(ProfileListPageModel),
			typeof(LullabiesPageModel),
			typeof(AboutPageModel)
		};

		private readonly Stack<View>[] _stacks = {
			new Stack<View>(),
			new Stack<View>(),
			new Stack<View>(),
			new Stack<View>()
		};

		public PasticheNavigation(IPastichePageFactory viewFactory)
		{
			_viewFactory = viewFactory;
		}

		public bool CanNavigateBack => _stacks[CurrentStackIndex].Count > 1;

		public int CurrentStackIndex { get; private set; } = 0;

		/// <summary>
		/// Peek throws on an empty stack, so navigate to a root model before reading this.
		/// </summary>
		public View CurrentPage => _stacks[CurrentStackIndex].Peek();

		public PastichePageModel CurrentModel => (PastichePageModel)CurrentPage.BindingContext;

		public NavigateResult NavigateTo<TPageModel>() where TPageModel : IViewModel
		{
			bool newPageCreated = false, stackChanged = false;

			// tab navigation
			if (RootTypes.Contains(typeof(TPageModel)))
			{
				int newStackIndex = Array.IndexOf(RootTypes, typeof(TPageModel));

				// must initialise the stack
				if (_stacks[newStackIndex].Count == 0)
				{
					_stacks[newStackIndex].Push(_viewFactory.CreateBoundPage<TPageModel>());
					newPageCreated = true;
				}
				// remove any views down to the root level; a popped view changes the stack shown too
				stackChanged = CurrentStackIndex != newStackIndex || _stacks[newStackIndex].Count > 1;
				while (_stacks[newStackIndex].Count > 1)
					_stacks[newStackIndex].Pop();

				CurrentStackIndex = newStackIndex;
				return new NavigateResult(newPageCreated, stackChanged);
			}

			// don't go to the same page twice
			if (_stacks[CurrentStackIndex].Peek().BindingContext.GetType() == typeof(TPageModel))
			{
				return new NavigateResult(newPageCreated, stackChanged);
			}

			_stacks[CurrentStackIndex].Push(_viewFactory.CreateBoundPage<TPageModel>());
			return new NavigateResult(true, false);
		}

		/// <summary>
		/// Popping the root empties the stack; check CanNavigateBack first.
		/// </summary>
		public View NavigateBack()
		{
			return _stacks[CurrentStackIndex].Pop();
		}
	}

	public class PageFactory : IPageFactory
	{
		private readonly Func<Type, object> _typeResolver;

		public PageFactory(Func<Type, object> typeResolver)
		{
			_typeResolver = typeResolver;
		}

		public Page CreateBoundPage<TPageModel>()
		{
			try
			{
				var viewModel = (TPageModel)_typeResolver(typeof(TPageModel));

				var pageModelTypeName = viewModel.GetType().Name;
				// The model type name minus its last five characters gives the view name, e.g.
				// "HomePageModel" becomes "HomePage"; an unmatched name falls back to an empty
				// ContentPage.
				var viewTypeName = pageModelTypeName.Substring(0, pageModelTypeName.Length - "Model".Length);

				var view = (ContentPage)Activator.CreateInstance(Type.GetType("ZenvaNo.SaveTheDate." + viewTypeName) ?? typeof(ContentPage));
				view.BindingContext = viewModel;

				return view;
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				return new ContentPage { Content = new ScrollView { Content = new Label { Text = e.ToString() } } };
			}
		}
	}
}
