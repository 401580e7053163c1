/*
 * Builds a view for a page model by convention. The resolver supplies the model, "Model" is cut
 * from its type name, and the view of that name in this namespace is created and bound; for
 * example, HomePageModel gives HomePage.
 */
using System;
using Xamarin.Forms;
using System.Reflection;

namespace ZenvaNo.SaveTheDate
{
	public class PastichePageFactory : IPastichePageFactory
	{
		readonly Func<Type, object> _typeResolver;

		public PastichePageFactory (Func<Type, object> typeResolver)
		{
			_typeResolver = typeResolver;
		}

		public View CreateBoundPage<TModel> ()
		{
			var model = (TModel)_typeResolver (typeof (TModel));

			try
			{
				var typeName = model.GetType ().Name;
				var viewName = typeName.Substring (0, typeName.Length - "Model".Length);

				View page = (View)Activator.CreateInstance (Type.GetType (typeof (PastichePageFactory).Namespace + "." + viewName));
				page.BindingContext = model;

				return page;
			}
			catch (TargetInvocationException x)
			{
				// Activator wraps an exception thrown by a view constructor. Its text is shown in
				// place of the page.
				return new ContentView
				{
					Content = new ScrollView
					{
						Content = new Label { Text = x.ToString () }
					}
				};
			}
		}
	}
}
