/*
 * Builds a shared picker of classes, pupils and teachers for pages that show data for one selected
 * entry, and tells the derived page when that selection is set or changes. On each appearance,
 * ViewIsAppearing restores the cached selection, or takes the filter of the current main-page tab
 * when another page is on top. It then downloads the lists that FetchTypes asks for, turns them
 * into groups and items for a GroupFilterPickerModel, and picks the entry to select. A later pick
 * in the picker runs applyPupil, which caches the new selection, recomputes the payment flags in
 * verifyPayment and calls onPupilChanged(false). SelectedFilter and the downloaded class list are
 * the shared state that GetCurrentClassID and FetchClassCharacteristics read afterwards. Init must
 * run before the view appears, because later steps cast FilterModel to GroupFilterPickerModel.
 */
namespace SchoolApp.Base.ViewModels
{
    using Helpers;
    using Localization;
    using Models.PickerModels;
    using Page;
    using RestService;
    using SchoolApp.RestService;
    using Synchronization;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using Pages.AppMain;
    using Resx;
    using Shared.Models;


    /// <summary>
    /// Derived pages supply FetchTypes and onPupilChanged, and may override onPupilFetched and
    /// ClassPupilGetType to hook into the load.
    /// </summary>
    public abstract class BasePupilPageModel : BasePageModel
    {
        /// <summary>
        /// Passed to the pupil service when classes are loaded; derived pages override it to ask
        /// for a different kind of list.
        /// </summary>
        protected virtual ClassPupilGetType ClassPupilGetType { get; } = ClassPupilGetType.Default;

        /// <summary>
        /// Classes with their pupils from the last download. It is kept so that class names, pupil
        /// payment flags and a pupil's class can be looked up after the picker is built. It stays
        /// null until a pupil download succeeds.
        /// </summary>
        private List<ClassPupilListModel> _ClassPupilModels;
        /// <summary>
        /// Current selection as an ID plus a type. For a class the ID is the class ID; for every
        /// other type it is the item ID.
        /// </summary>
        protected SelectedFilter SelectedFilter;

        private bool _RequirePayment;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value does not change.
        /// </summary>
        public bool RequirePayment
        {
            get => _RequirePayment;
            set
            {
                _RequirePayment = value;
                RaisePropertyChanged(nameof(RequirePayment));
            }
        }

        /// <summary>
        /// Kinds of entries the picker offers. ViewIsAppearing checks them in a fixed order: Pupil
        /// first, then Teacher, then CurrentUser, and only the first match decides which branch
        /// runs.
        /// </summary>
        protected abstract List<FilterType> FetchTypes { get; }

        /// <summary>
        /// Receives true after the picker is built on appearance, and false after the user picks a
        /// different entry.
        /// </summary>
        protected abstract Task onPupilChanged(bool initial);

        public override void Init(object initData)
        {
            base.Init(initData);
            // Replaced on every Init; ViewIsAppearing and applyPupil depend on it being a
            // GroupFilterPickerModel.
            FilterModel = new GroupFilterPickerModel();
        }


        /// <summary>
        /// The busy indicator covers the whole load and ends when the using block is disposed,
        /// after the derived page's hooks have finished.
        /// </summary>
        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                SelectedFilter = await CacheManager.Instance.GetPupilSelectedFilter();

                // When a page is pushed over the main page, the filter of the tab shown there
                // overrides the cached one, so the pushed page opens on the same entry. A null tab
                // filter keeps the cached value.
                if (PageNavigation.RootPage is MainPage mainPage)
                {
                    if (PageNavigation.CurrentPage != mainPage)
                    {
                        if (mainPage.GetCurrentView() is IHasFilterPage b)
                        {
                            if (b.Filter != null)
                            {
                                SelectedFilter = b.Filter;
                            }
                        }
                    }
                }

                if (FetchTypes.Contains(FilterType.Pupil))
                {
                    // A null result leaves the picker unbuilt and the page unchanged. An empty
                    // list continues and ends in the empty-state text.
                    var classPupilModels = await ServiceHelper.GetService<IPupilService>().GetAllListByUser(false, ClassPupilGetType);

                    if (classPupilModels != null)
                    {
                        _ClassPupilModels = classPupilModels;

                        // One group per class, keyed by class ID.
                        List<GroupModel> groups = _ClassPupilModels.Select(x => new GroupModel
                        {
                            GroupID = x.ClassID,
                            GroupName = x.Name
                        }).ToList();

                        // Pupils from all classes are flattened and sorted by name. Each pupil
                        // keeps its class ID as GroupID so the picker can still group them.
                        List<GroupItemModel> groupItems = _ClassPupilModels.SelectMany(x => x.PupilList.Select(p => new GroupItemModel
                        {
                            GroupID = x.ClassID,
                            ItemID = p.ID,
                            ItemName = p.FullName,
                            FilterType = FilterType.Pupil
                        })).OrderBy(x => x.ItemName).ToList();

                        if (FetchTypes.Contains(FilterType.Class))
                        {
                            // Adds one entry per class with ItemID 0, so the class is identified
                            // only by its GroupID. These entries come before all pupils.
                            groupItems.InsertRange(0, groups.Select(x => new GroupItemModel
                            {
                                GroupID = x.GroupID,
                                FilterType = FilterType.Class,
                                ItemID = 0,
                                ItemName = LocalizationHelper.AllClass
                            }));
                        }

                        if (FetchTypes.Contains(FilterType.Teacher))
                        {
                            var teachers = await ServiceHelper.GetService<ITeacherService>().GetAll();

                            if (teachers != null)
                            {
                                // Teachers use group 0, placed ahead of the class groups.
                                groups.Insert(0, new GroupModel
                                {
                                    GroupID = 0,
                                    GroupName = LocalizationHelper.Teachers
                                });

                                // Parents get every teacher.
                                if (UserGroup == UserGroupType.Parent)
                                {
                                    groupItems.InsertRange(0, teachers.Select(x => new GroupItemModel
                                    {
                                        GroupID = 0,
                                        FilterType = FilterType.Teacher,
                                        ItemID = x.ID,
                                        ItemName = x.FullName
                                    }));
                                }

                                // Users in other groups get the Teachers heading but no teacher
                                // entries.
                                if (UserGroup == UserGroupType.Assistant || UserGroup == UserGroupType.Teacher)
                                {
                                    var user = AccountManager.Instance.CurrentUser;

                                    // An assistant or teacher sees only the teacher records linked
                                    // to their own user ID.
                                    groupItems.InsertRange(0, teachers.Where(x => x.UserID == user.ID).Select(x => new GroupItemModel
                                    {
                                        GroupID = 0,
                                        FilterType = FilterType.Teacher,
                                        ItemID = x.ID,
                                        ItemName = x.FullName
                                    }));
                                }
                            }
                        }
                        else if (FetchTypes.Contains(FilterType.AllTeachers))
                        {
                            // Only used when Teacher is not requested. It adds every teacher
                            // whatever the user group.
                            var teachers = await ServiceHelper.GetService<ITeacherService>().GetAll();

                            if (teachers != null)
                            {
                                groups.Insert(0, new GroupModel
                                {
                                    GroupID = 0,
                                    GroupName = LocalizationHelper.Teachers
                                });

                                groupItems.InsertRange(0, teachers.Select(x => new GroupItemModel
                                {
                                    GroupID = 0,
                                    FilterType = FilterType.Teacher,
                                    ItemID = x.ID,
                                    ItemName = x.FullName
                                }));
                            }
                        }

                        // Inserted at index 0, so it ends up first. Example: with Teacher and
                        // CurrentUser both requested, the order becomes current user, teachers,
                        // class entries, pupils.
                        if (FetchTypes.Contains(FilterType.CurrentUser))
                        {
                            if (UserGroup == UserGroupType.Assistant || UserGroup == UserGroupType.Teacher)
                            {
                                groups.Insert(0, new GroupModel
                                {
                                    GroupID = 0,
                                    GroupName = LocalizationHelper.Teachers
                                });
                            }

                            var user = AccountManager.Instance.CurrentUser;

                            groupItems.Insert(0, new GroupItemModel
                            {
                                GroupID = 0,
                                FilterType = FilterType.CurrentUser,
                                ItemID = 0,
                                ItemName = user.FullName
                            });
                        }

                        // An empty list skips the picker and the hooks and shows the empty-state
                        // text instead.
                        if (groupItems.Any())
                        {
                            bool showSingle = false;

                            // Grouping is flattened only when neither teacher nor class entries
                            // are present.
                            if (!FetchTypes.Contains(FilterType.Teacher) && !FetchTypes.Contains(FilterType.Class))
                            {
                                // Example: 4 pupils across two classes are all moved to group 0
                                // under one Class heading. With 5 or more pupils the class groups
                                // stay.
                                if (groupItems.Count < 5) //if too narrow, don't show groups at all
                                {
                                    groupItems.ForEach(x => x.GroupID = 0);

                                    groups = new List<GroupModel> { new GroupModel
                                    {
                                        GroupID = 0,
                                        GroupName = LocalizationHelper.Class
                                    }};
                                }

                                // When every item shares one group, the picker title drops the
                                // class part and shows only pupils.
                                if (groupItems.GroupBy(x => x.GroupID).Count() == 1)
                                {
                                    showSingle = true;
                                }
                            }

                            GroupItemModel selectedPupil;

                            // Class entries are matched on GroupID and all others on ItemID, and
                            // the type must match too. Example: a saved {ID 12, Class} matches the
                            // class entry with GroupID 12, not a pupil whose ItemID is 12.
                            if (SelectedFilter != null && groupItems.Any(x => (x.FilterType == FilterType.Class ? x.GroupID : x.ItemID) == SelectedFilter.SelectedID && x.FilterType == SelectedFilter.SelectedType))
                            {
                                selectedPupil = groupItems.FirstOrDefault(x => (x.FilterType == FilterType.Class ? x.GroupID : x.ItemID) == SelectedFilter.SelectedID && x.FilterType == SelectedFilter.SelectedType);
                            }
                            else
                            {
                                // The first item becomes the default. Because of the insert order
                                // it is the current user, a teacher, a class entry or a pupil, in
                                // that order of preference.
                                selectedPupil = groupItems[0];

                                // A class entry carries ItemID 0, so the stored selection uses its
                                // GroupID, which is the class ID. Because of this, a saved class
                                // selection is matched against the GroupID of class entries on
                                // the next visit.
                                if (selectedPupil.FilterType == FilterType.Class)
                                {
                                    SelectedFilter = new SelectedFilter
                                    {
                                        SelectedID = selectedPupil.GroupID,
                                        SelectedType = selectedPupil.FilterType
                                    };
                                }
                                else
                                {
                                    SelectedFilter = new SelectedFilter
                                    {
                                        SelectedID = selectedPupil.ItemID,
                                        SelectedType = selectedPupil.FilterType
                                    };
                                }

                                // Only a newly chosen default is written back; a restored
                                // selection is left in the cache as it was.
                                CacheManager.Instance.SetPupilSelectedFilter(SelectedFilter);
                            }

                            ((GroupFilterPickerModel)FilterModel).Init(groups, groupItems, selectedPupil, LocalizationHelper.Class, LocalizationHelper.Pupils, showSingle ? LocalizationHelper.Pupils : $"{LocalizationHelper.Classes}/{LocalizationHelper.Pupils}", applyPupil);

                            // The class entry's own name is the generic all-class label, so the
                            // picker text is replaced with the real class name, or null if the
                            // class is not found.
                            if (SelectedFilter.SelectedType == FilterType.Class)
                            {
                                var c5 = _ClassPupilModels.FirstOrDefault(x => x.ClassID == SelectedFilter.SelectedID);

                                FilterModel.SelectedText = c5?.Name;
                            }

                            // Order matters: the fetch hook runs first, then the payment flags are
                            // set, and only then is onPupilChanged(true) called, so the derived
                            // page sees final flags.
                            await onPupilFetched();

                            verifyPayment();

                            await onPupilChanged(true);
                        }
                        else
                        {
                            // Example: with Pupil and Class requested, the text becomes the
                            // no-pupils message followed by ", " and the no-classes message.
                            var empty = $"{LocalizationHelper.NoPupils}";

                            if (FetchTypes.Contains(FilterType.Teacher))
                            {
                                empty += $", {LocalizationHelper.NoTeachers}";
                            }

                            if (FetchTypes.Contains(FilterType.Class))
                            {
                                empty += $", {LocalizationHelper.NoClasses}";
                            }

                            IsEmptyText = empty;

                            IsEmpty = true;
                        }
                    }
                }
                else if (FetchTypes.Contains(FilterType.Teacher))
                {
                    // Teacher-only pages download no pupils, so _ClassPupilModels keeps its
                    // earlier value, null on the first visit.
                    var teachers = await ServiceHelper.GetService<ITeacherService>().GetAll();

                    if (teachers != null)
                    {
                        List<GroupModel> groups = new List<GroupModel>();

                        List<GroupItemModel> groupItems = new List<GroupItemModel>();

                        groups.Add(new GroupModel
                        {
                            GroupID = 0,
                            GroupName = LocalizationHelper.Teachers
                        });

                        // Parents get all teachers; other user groups fall through and may end
                        // with no items.
                        if (UserGroup == UserGroupType.Parent)
                        {
                            groupItems.AddRange(teachers.Select(x => new GroupItemModel
                            {
                                GroupID = 0,
                                FilterType = FilterType.Teacher,
                                ItemID = x.ID,
                                ItemName = x.FullName
                            }));
                        }

                        if (UserGroup == UserGroupType.Assistant || UserGroup == UserGroupType.Teacher)
                        {
                            var user = AccountManager.Instance.CurrentUser;

                            // For this one hard-coded account, the first teacher in the list is
                            // shown instead of filtering by user ID.
                            if (user.Email == "demo@sample.example")
                            {
                                var item = teachers.Select(x => new GroupItemModel
                                {
                                    GroupID = 0,
                                    FilterType = FilterType.Teacher,
                                    ItemID = x.ID,
                                    ItemName = x.FullName
                                }).FirstOrDefault();

                                if (item != null)
                                    groupItems.Add(item);
                            }
                            else
                            {
                                groupItems.AddRange(teachers.Where(x => x.UserID == user.ID).Select(x => new GroupItemModel
                                {
                                    GroupID = 0,
                                    FilterType = FilterType.Teacher,
                                    ItemID = x.ID,
                                    ItemName = x.FullName
                                }));
                            }

                        }

                        // On this path the first teacher is always selected; the cached selection
                        // is neither used nor updated.
                        if (groupItems.Any())
                        {
                            GroupItemModel selectedPupil = groupItems[0];

                            SelectedFilter = new SelectedFilter
                            {
                                SelectedID = selectedPupil.ItemID,
                                SelectedType = selectedPupil.FilterType
                            };

                            ((GroupFilterPickerModel)FilterModel).Init(groups, groupItems, selectedPupil, LocalizationHelper.Teachers, LocalizationHelper.Teachers, LocalizationHelper.Teachers, applyPupil);
                        }

                        // Both hooks run once teachers are downloaded, whether or not any item was
                        // found; verifyPayment is not called on this path.
                        await onPupilFetched();

                        await onPupilChanged(true);
                    }
                }
                else if (FetchTypes.Contains(FilterType.CurrentUser))
                {
                    // Single entry for the logged-in user with ItemID 0. Only assistants get a
                    // Teachers heading; other user groups get no groups.
                    List<GroupModel> groups = new List<GroupModel>();

                    if (UserGroup == UserGroupType.Assistant)
                    {
                        groups.Add(new GroupModel
                        {
                            GroupID = 0,
                            GroupName = LocalizationHelper.Teachers
                        });
                    }

                    var user = AccountManager.Instance.CurrentUser;

                    var groupItems = new List<GroupItemModel>
                    {
                        new GroupItemModel
                        {
                            GroupID = 0,
                            FilterType = FilterType.CurrentUser,
                            ItemID = 0,
                            ItemName = user.FullName
                        }
                    };

                    var selectedPupil = groupItems[0];

                    SelectedFilter = new SelectedFilter
                    {
                        SelectedID = selectedPupil.ItemID,
                        SelectedType = selectedPupil.FilterType
                    };

                    ((GroupFilterPickerModel)FilterModel).Init(groups, groupItems, selectedPupil, LocalizationHelper.Teachers, LocalizationHelper.Teachers, LocalizationHelper.Teachers, applyPupil);

                    await onPupilFetched();

                    await onPupilChanged(true);
                }
            }
        }

        /// <summary>
        /// Sets the payment flags from the selection. Only a selected pupil with RequirePayment set
        /// raises them, and the logged-in user's type decides which subscription flag is set. Every
        /// other case clears all flags and resets the empty-state text.
        /// </summary>
        private void verifyPayment()
        {
            if (SelectedFilter != null && SelectedFilter.SelectedType == FilterType.Pupil)
            {
                // Null-conditional access handles a missing pupil list; the pupil is then null and
                // the flags are cleared.
                var pupil = _ClassPupilModels?.SelectMany(x => x.PupilList)?.FirstOrDefault(x => x.ID == SelectedFilter.SelectedID);

                if (pupil?.RequirePayment == true)
                {
                    RequirePayment = true;

                    // IsEmpty is cleared while the payment flags are raised, and IsEmptyText is
                    // left as it was.
                    IsEmpty = false;

                    if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Pupil)
                    {
                        NoPupilSubscription = true;
                    }
                    else
                    {
                        NoParentSubscription = true;
                    }
                }
                else
                {
                    NoParentSubscription = false;
                    NoPupilSubscription = false;

                    RequirePayment = false;

                    IsEmpty = false;
                    IsEmptyText = ResourceStrings.NoDataAvailable;
                }
            }
            else
            {
                NoParentSubscription = false;
                NoPupilSubscription = false;

                RequirePayment = false;

                IsEmpty = false;
                IsEmptyText = ResourceStrings.NoDataAvailable;
            }
        }

        /// <summary>
        /// Callback given to the picker. Choosing an entry with the same type and ID as the current
        /// selection does nothing.
        /// </summary>
        private async void applyPupil(GroupItemModel item)
        {
            if (SelectedFilter.SelectedType != item.FilterType || SelectedFilter.SelectedID != item.ItemID)
            {
                // Busy indicator with empty text, held until onPupilChanged finishes.
                using (new BusyHelper(this, ""))
                {
                    if (item.FilterType == FilterType.Class)
                    {
                        // Classes are found by the item's GroupID. An unknown class leaves null
                        // text and stores ID 0.
                        var c5 = _ClassPupilModels.FirstOrDefault(x => x.ClassID == item.GroupID);

                        FilterModel.SelectedText = c5?.Name;

                        SelectedFilter = new SelectedFilter
                        {
                            SelectedID = c5?.ClassID ?? 0,
                            SelectedType = item.FilterType
                        };
                    }
                    else
                    {
                        SelectedFilter = new SelectedFilter
                        {
                            SelectedID = item.ItemID,
                            SelectedType = item.FilterType
                        };
                    }

                    // Cache first, then flags, then the page hook, so the page reloads with
                    // up-to-date flags and a persisted selection.
                    CacheManager.Instance.SetPupilSelectedFilter(SelectedFilter);

                    verifyPayment();

                    await onPupilChanged(false);
                }
            }
        }

        /// <summary>
        /// Returns the class ID for a class selection, or the class containing the selected pupil.
        /// Teacher, current-user and missing selections return null. Example: pupil 7 listed in
        /// class 3 gives 3.
        /// </summary>
        public int? GetCurrentClassID()
        {
            if (SelectedFilter != null)
            {
                switch (SelectedFilter.SelectedType)
                {
                    case FilterType.Class:
                        return SelectedFilter.SelectedID;
                    case FilterType.Pupil:
                        if (_ClassPupilModels?.Any() == true)
                            return _ClassPupilModels.FirstOrDefault(x => (x.PupilList ?? new List<PupilListModel>()).Any(p => p.ID == SelectedFilter.SelectedID))?.ClassID;
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Default hook that completes at once; derived pages override it to load data after the
        /// picker is built.
        /// </summary>
        protected virtual Task onPupilFetched()
        {
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Filled by FetchClassCharacteristics. It keeps its earlier value when there is no class
        /// or the service returns null.
        /// </summary>
        protected ClassCharacteristicsData _ClassCharacteristicsData
        {
            get;
            set;
        }

        /// <summary>
        /// Resolves the class through GetCurrentClassID, so it does nothing for teacher or
        /// current-user selections, and it only replaces stored data with a non-null result.
        /// </summary>
        protected async Task FetchClassCharacteristics()
        {
            var classID = GetCurrentClassID();

            if (classID.HasValue)
            {
                var classCharacteristicsData = await ServiceHelper.GetService<IPupilReportService>().GetClassCharacteristics(classID.Value);

                if (classCharacteristicsData != null)
                {
                    _ClassCharacteristicsData = classCharacteristicsData;
                }
            }
        }
    }
}
