/*
 * Loads the meal catalog from the meal service and turns each meal into a MealCatalogItem with a
 * short description line and an ingredient text in which allergens stand out. Init installs a top
 * menu command that toggles IsSearchVisible and then awaits Fetch, which runs inside a busy
 * indicator. A fetched list replaces the contents of Items in place, while a null or empty result
 * leaves Items as it was.
 */
using System.Collections.ObjectModel;
using SchoolApp.Base.Helpers;
using SchoolApp.Shared.Models;
using System.Linq;
using SchoolApp.Base.Page;
using Microsoft.Maui.Controls;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Models;
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;
using System;
using System.Threading.Tasks;

namespace SchoolApp.ViewModels.Library
{
    public class MealCatalogViewModel : BasePageModel
    {
        private ObservableCollection<MealCatalogItem> _Items;
        private bool _IsSearchVisible;

        public ObservableCollection<MealCatalogItem> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public bool IsSearchVisible 
        { 
            get => _IsSearchVisible;
            set 
            {
                _IsSearchVisible = value;
                RaisePropertyChanged(nameof(IsSearchVisible));
            }
        }

        /// <summary>
        /// async void: callers cannot await the fetch, and Init returns once Fetch reaches its
        /// first unfinished await.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);

            var topMenuCommands = new List<TopMenuCommand>
            {
                new TopMenuCommand("\uF002", new Command(OnSearchOpen)),
            };

            TopMenuCommands = topMenuCommands;

            await Fetch();
        }

        public async Task Fetch()
        {
            using (new BusyHelper(this, ResourceStrings.View_Loading))
            {
                var result = await ServiceHelper.GetService<IMealService>().GetMealCatalog();
                // A null response, missing meals or an empty list skips every update, so the old
                // catalog stays shown.
                if (result != null && result.Meals != null && result.Meals.Any())
                {
                    var list = new List<MealCatalogItem>();

                    foreach (var item in result.Meals)
                    {
                        // Meals without a photo get an empty image source.
                        var mealCatalogItem = new MealCatalogItem
                        {
                            Name = item.Name,
                            ImageSource = item.Photo?.PreviewStorageURL ?? ""
                        };

                        list.Add(mealCatalogItem);

                        // Only non-empty parts enter the description, joined by ", ". Example:
                        // Weight "150", Caloric "" and Nutrients "proteins" give "150" plus the
                        // gram abbreviation, then ", proteins".
                        List<string> descriptionItmems = new List<string>();

                        if (!string.IsNullOrEmpty(item.Weight))
                        {
                            descriptionItmems.Add(item.Weight + ResourceStrings.GramAbbreviation);
                        }

                        if (!string.IsNullOrEmpty(item.Caloric))
                        {
                            descriptionItmems.Add(item.Caloric + ResourceStrings.CaloricAbbreviation);
                        }

                        if (!string.IsNullOrEmpty(item.Nutrients))
                        {
                            descriptionItmems.Add(item.Nutrients);
                        }

                        mealCatalogItem.Description = string.Join(", ", descriptionItmems);

                        List<string> ingredients = new List<string>();
                        if (!string.IsNullOrEmpty(item.Ingredients))
                        {
                            // Ingredients and allergens are split on commas and trimmed, so "milk
                            // , eggs" yields "milk" and "eggs".
                            ingredients = item.Ingredients.Split(",").Select(x => x.Trim())?.ToList();
                        }

                        List<string> allergens = new List<string>();
                        if (!string.IsNullOrEmpty(item.Allergens))
                        {
                            allergens = item.Allergens.Split(",").Select(x => x.Trim())?.ToList();
                        }

                        // The raw ingredient text is kept beside the formatted one.
                        mealCatalogItem.IngredientsString = item.Ingredients;
                        mealCatalogItem.Ingredients = new FormattedString();
                        // Builds "(", each ingredient with ", " between them, and ")" as separate
                        // spans. Example: ingredients "milk, eggs" with allergens "eggs" give the
                        // spans "(", "milk", ", ", "eggs", ")", with "eggs" bold at size 9. An
                        // empty ingredient text leaves the formatted string with no spans.
                        if (ingredients != null && ingredients.Any())
                        {
                            for (int i = 0; i < ingredients.Count; i++)
                            {
                                if (i == 0)
                                {
                                    mealCatalogItem.Ingredients.Spans.Add(new Span()
                                    {
                                        Text = "(",
                                    });
                                }

                                var span = new Span()
                                {
                                    Text = ingredients[i],
                                };
                                // The allergen match uses List.Contains on the trimmed text, so it
                                // is exact and case-sensitive.
                                if (allergens != null && allergens.Contains(ingredients[i]))
                                {
                                    span.FontSize = 9;
                                    span.FontAttributes = FontAttributes.Bold;
                                }
                                mealCatalogItem.Ingredients.Spans.Add(span);

                                if (i == ingredients.Count -1)
                                {
                                    mealCatalogItem.Ingredients.Spans.Add(new Span()
                                    {
                                        Text = ")",
                                    });
                                }
                                else
                                {
                                    mealCatalogItem.Ingredients.Spans.Add(new Span()
                                    {
                                        Text = ", ",
                                    });
                                }
                            }
                        }
                    }

                    // The collection is created only on the first successful fetch and reused
                    // after that, which keeps bindings on the same instance.
                    if (Items == null)
                    {
                        Items = new ObservableCollection<MealCatalogItem>(list);
                    }
                    else
                    {
                        Items.Clear();
                        foreach (var item in list)
                        {
                            Items.Add(item);
                        }
                    }
                }
            }
        }

        private void OnSearchOpen()
        {
            // Each tap flips the search bar's visibility.
            IsSearchVisible = !IsSearchVisible;
        }
    }
}
