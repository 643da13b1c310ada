/*
 * Offers static read and write accessors for the student dashboard page. They tolerate a null
 * StudentDashboardViewModel and reach properties such as Greeting, PendingFees, the recent
 * circulars and homework lists, and IsBusy. Each property has a getter that returns a value plus a
 * success flag, most have a setter that writes only when a view model is present, and each has a
 * Source method that hands back the view model itself. The flag is false only when no view model
 * was passed, so callers can tell a missing source from a real null, zero or false value. The
 * accessors share no state: every call works only on the view model it receives. XamlScopeContext
 * gathers the page root, an array of parent values and 185 NameScope slots in one object.
 */
using global::Microsoft.Maui;
using global::Microsoft.Maui.Controls;
using global::Microsoft.Maui.Controls.Xaml;
using global::Microsoft.Maui.Graphics;
using global::Microsoft.Maui.Controls.Shapes;
using global::Microsoft.Maui.Controls.Internals;
using global::CommunityToolkit.Maui.Converters;
using global::CommunityToolkit.Maui.Media;
using global::Microsoft.Maui.Controls.PlatformConfiguration.TizenSpecific;
using Field = global::System.Reflection.FieldInfo;
using BindableProperty = global::Microsoft.Maui.Controls.BindableProperty;
namespace SchoolApp.Views.Student;
public partial class StudentDashboardPage : global::Microsoft.Maui.Controls.ContentPage{
    
    /// <summary>
    /// Reads Greeting as a (value, found) pair. With a view model whose Greeting is "Hello" it
    /// returns ("Hello", true). With null it returns (null, false). A view model whose Greeting is
    /// null gives (null, true), so only the flag separates those two cases.
    /// </summary>
    private static global::System.ValueTuple<string, bool> GetGreeting(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        var target = source;
        if (source is not null)
        {
            return new(target.Greeting, true);
        }
        // The default of a ValueTuple sets each part to its own default, here a null string and
        // false.
        return default;
    }
    
    /// <summary>
    /// Stores value in Greeting only when a view model is given. With null the value is dropped
    /// without an exception, so the caller gets no sign that nothing was written.
    /// </summary>
    private static void SetGreeting(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source, string value)
    {
        var target = source;
        if (source is not null)
        {
            target.Greeting = value;
            return;
        }
    }
    
    /// <summary>
    /// Returns the view model unchanged, typed as object, as the object that owns Greeting. It
    /// reads no property, and null in gives null out.
    /// </summary>
    private static object GetGreetingSource(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        return source;
    }
    
    /// <summary>
    /// Follows the same pair rule as GetGreeting for StudentName. It gives (name, true) with a view
    /// model and (null, false) without one.
    /// </summary>
    private static global::System.ValueTuple<string, bool> GetStudentName(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        var target = source;
        if (source is not null)
        {
            return new(target.StudentName, true);
        }
        return default;
    }
    
    /// <summary>
    /// Writes StudentName only when the view model is non-null, and ignores the call otherwise.
    /// </summary>
    private static void SetStudentName(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source, string value)
    {
        var target = source;
        if (source is not null)
        {
            target.StudentName = value;
            return;
        }
    }
    
    /// <summary>
    /// Hands back the view model that owns StudentName, with no null check, since no member is
    /// touched.
    /// </summary>
    private static object GetStudentNameSource(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        return source;
    }
    
    /// <summary>
    /// Reads ClassSection under the same rule. A missing view model gives (null, false), and a
    /// present view model with no section gives (null, true).
    /// </summary>
    private static global::System.ValueTuple<string, bool> GetClassSection(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        var target = source;
        if (source is not null)
        {
            return new(target.ClassSection, true);
        }
        return default;
    }
    
    /// <summary>
    /// Writes ClassSection only when a view model is present. Like the other setters, it has no
    /// result that reports a dropped write.
    /// </summary>
    private static void SetClassSection(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source, string value)
    {
        var target = source;
        if (source is not null)
        {
            target.ClassSection = value;
            return;
        }
    }
    
    /// <summary>
    /// Returns the view model as the owner of ClassSection, passing null through unchanged.
    /// </summary>
    private static object GetClassSectionSource(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        return source;
    }
    
    /// <summary>
    /// Reads Initials as stored on the view model. Nothing here derives them from StudentName, so
    /// the two can differ if only one is set.
    /// </summary>
    private static global::System.ValueTuple<string, bool> GetInitials(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        var target = source;
        if (source is not null)
        {
            return new(target.Initials, true);
        }
        return default;
    }
    
    /// <summary>
    /// Writes Initials as given, with no check that they match StudentName. A null view model makes
    /// the call do nothing.
    /// </summary>
    private static void SetInitials(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source, string value)
    {
        var target = source;
        if (source is not null)
        {
            target.Initials = value;
            return;
        }
    }
    
    /// <summary>
    /// Returns the view model that owns Initials, or null when given null.
    /// </summary>
    private static object GetInitialsSource(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        return source;
    }
    
    /// <summary>
    /// Reads AttendanceStatus, returning (null, false) without a view model. AttendanceColor is a
    /// separate property read by its own getter, so the two values are not tied together here.
    /// </summary>
    private static global::System.ValueTuple<string, bool> GetAttendanceStatus(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        var target = source;
        if (source is not null)
        {
            return new(target.AttendanceStatus, true);
        }
        return default;
    }
    
    /// <summary>
    /// Writes AttendanceStatus only. AttendanceColor is left as it is, so code that wants both to
    /// change must call both setters.
    /// </summary>
    private static void SetAttendanceStatus(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source, string value)
    {
        var target = source;
        if (source is not null)
        {
            target.AttendanceStatus = value;
            return;
        }
    }
    
    /// <summary>
    /// Returns the view model that owns AttendanceStatus; null passes through.
    /// </summary>
    private static object GetAttendanceStatusSource(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        return source;
    }
    
    /// <summary>
    /// Reads AttendanceColor. Color is a reference type, so a missing view model gives (null,
    /// false), while a view model whose color is unset gives (null, true).
    /// </summary>
    private static global::System.ValueTuple<global::Microsoft.Maui.Graphics.Color, bool> GetAttendanceColor(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        var target = source;
        if (source is not null)
        {
            return new(target.AttendanceColor, true);
        }
        return default;
    }
    
    /// <summary>
    /// Writes AttendanceColor when a view model exists. A null color is stored as given, with no
    /// fallback color.
    /// </summary>
    private static void SetAttendanceColor(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source, global::Microsoft.Maui.Graphics.Color value)
    {
        var target = source;
        if (source is not null)
        {
            target.AttendanceColor = value;
            return;
        }
    }
    
    /// <summary>
    /// Returns the view model that owns AttendanceColor, unchanged.
    /// </summary>
    private static object GetAttendanceColorSource(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        return source;
    }
    
    /// <summary>
    /// Reads PendingFees as a decimal. A missing view model gives (0m, false), and a view model
    /// with no fees owed gives (0m, true). Callers must check the flag, not the amount, to tell
    /// these apart.
    /// </summary>
    private static global::System.ValueTuple<decimal, bool> GetPendingFees(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        var target = source;
        if (source is not null)
        {
            return new(target.PendingFees, true);
        }
        return default;
    }
    
    /// <summary>
    /// Writes PendingFees without range checks, so negative amounts are stored as given. A null
    /// view model makes the call a no-op.
    /// </summary>
    private static void SetPendingFees(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source, decimal value)
    {
        var target = source;
        if (source is not null)
        {
            target.PendingFees = value;
            return;
        }
    }
    
    /// <summary>
    /// Returns the view model that owns PendingFees; null in gives null out.
    /// </summary>
    private static object GetPendingFeesSource(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        return source;
    }
    
    /// <summary>
    /// Reads CircularCount as an int. A null view model gives (0, false) and an empty count gives
    /// (0, true). The value is read from its own property, not counted from RecentCirculars.
    /// </summary>
    private static global::System.ValueTuple<int, bool> GetCircularCount(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        var target = source;
        if (source is not null)
        {
            return new(target.CircularCount, true);
        }
        return default;
    }
    
    /// <summary>
    /// Writes CircularCount as given. Nothing here keeps it equal to the number of items in
    /// RecentCirculars.
    /// </summary>
    private static void SetCircularCount(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source, int value)
    {
        var target = source;
        if (source is not null)
        {
            target.CircularCount = value;
            return;
        }
    }
    
    /// <summary>
    /// Returns the view model that owns CircularCount, passing null through.
    /// </summary>
    private static object GetCircularCountSource(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        return source;
    }
    
    /// <summary>
    /// Reads HomeworkCount under the same pair rule as CircularCount: (0, false) for no view model
    /// and (n, true) otherwise.
    /// </summary>
    private static global::System.ValueTuple<int, bool> GetHomeworkCount(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        var target = source;
        if (source is not null)
        {
            return new(target.HomeworkCount, true);
        }
        return default;
    }
    
    /// <summary>
    /// Writes HomeworkCount only when a view model is present. It is not kept in step with
    /// RecentHomework.
    /// </summary>
    private static void SetHomeworkCount(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source, int value)
    {
        var target = source;
        if (source is not null)
        {
            target.HomeworkCount = value;
            return;
        }
    }
    
    /// <summary>
    /// Returns the view model that owns HomeworkCount, unchanged.
    /// </summary>
    private static object GetHomeworkCountSource(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        return source;
    }
    
    /// <summary>
    /// Reads the RecentCirculars collection, returning the object the property yields with no copy
    /// made here. Changes a caller makes to that collection act on it directly. Without a view
    /// model the result is (null, false). No setter exists for this property, so the accessors here
    /// only read it.
    /// </summary>
    private static global::System.ValueTuple<global::System.Collections.ObjectModel.ObservableCollection<global::SchoolApp.Models.CircularModel>, bool> GetRecentCirculars(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        var target = source;
        if (source is not null)
        {
            return new(target.RecentCirculars, true);
        }
        return default;
    }
    
    /// <summary>
    /// Returns the view model that owns RecentCirculars, the object whose property is read by
    /// GetRecentCirculars.
    /// </summary>
    private static object GetRecentCircularsSource(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        return source;
    }
    
    /// <summary>
    /// Reads the RecentHomework collection the same way as RecentCirculars, giving (null, false)
    /// when the view model is null. No write accessor exists for it.
    /// </summary>
    private static global::System.ValueTuple<global::System.Collections.ObjectModel.ObservableCollection<global::SchoolApp.Models.HomeworkModel>, bool> GetRecentHomework(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        var target = source;
        if (source is not null)
        {
            return new(target.RecentHomework, true);
        }
        return default;
    }
    
    /// <summary>
    /// Returns the view model that owns RecentHomework; null gives null.
    /// </summary>
    private static object GetRecentHomeworkSource(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        return source;
    }
    
    /// <summary>
    /// Reads IsBusy. A missing view model gives (false, false) and an idle one gives (false, true),
    /// so the second item is the only sign that a view model was read.
    /// </summary>
    private static global::System.ValueTuple<bool, bool> GetIsBusy(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        var target = source;
        if (source is not null)
        {
            return new(target.IsBusy, true);
        }
        return default;
    }
    
    /// <summary>
    /// Writes IsBusy when a view model is given, and does nothing for null.
    /// </summary>
    private static void SetIsBusy(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source, bool value)
    {
        var target = source;
        if (source is not null)
        {
            target.IsBusy = value;
            return;
        }
    }
    
    /// <summary>
    /// Returns the view model that owns IsBusy, unchanged.
    /// </summary>
    private static object GetIsBusySource(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        return source;
    }
    
    /// <summary>
    /// Reads the same IsBusy property as GetIsBusy and returns the same pair for the same input.
    /// The two getters can never disagree while they share this body, and a change to one should be
    /// matched in the other.
    /// </summary>
    private static global::System.ValueTuple<bool, bool> GetIsBusySecond(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        var target = source;
        if (source is not null)
        {
            return new(target.IsBusy, true);
        }
        return default;
    }
    
    /// <summary>
    /// Writes the same IsBusy property as SetIsBusy. A value written through either setter is seen
    /// by both getters.
    /// </summary>
    private static void SetIsBusySecond(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source, bool value)
    {
        var target = source;
        if (source is not null)
        {
            target.IsBusy = value;
            return;
        }
    }
    
    /// <summary>
    /// Returns the view model that owns IsBusy, the same result as GetIsBusySource for the same
    /// input.
    /// </summary>
    private static object GetIsBusySecondSource(global::SchoolApp.ViewModels.Student.StudentDashboardViewModel source)
    {
        return source;
    }
    
    /// <summary>
    /// Gathers, in one private sealed object, the page root, an array of parent values and 185
    /// NameScope slots, so they can travel together as a single reference. Only
    /// StudentDashboardPage can create it. Every field is public and starts as null until something
    /// assigns it.
    /// </summary>
    private sealed class XamlScopeContext
    {
        /// <summary>
        /// An object array whose length and contents depend on whoever fills the context. It is
        /// null until assigned, so readers must not assume it has any entries.
        /// </summary>
        public object[] parentValues;
        /// <summary>
        /// Typed as the page class itself, so code holding the context can reach page members
        /// without a cast.
        /// </summary>
        public SchoolApp.Views.Student.StudentDashboardPage root;
        /// <summary>
        /// The first NameScope slot. Each NameScope instance keeps its own table of registered
        /// names, so a name recorded in one slot is not found by looking it up in another.
        /// </summary>
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope0;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope1;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope2;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope3;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope4;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope5;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope6;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope7;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope8;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope9;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope10;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope11;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope12;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope13;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope14;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope15;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope16;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope17;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope18;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope19;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope20;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope21;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope22;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope23;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope24;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope25;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope26;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope27;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope28;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope29;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope30;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope31;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope32;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope33;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope34;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope35;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope36;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope37;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope38;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope39;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope40;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope41;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope42;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope43;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope44;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope45;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope46;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope47;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope48;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope49;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope50;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope51;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope52;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope53;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope54;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope55;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope56;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope57;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope58;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope59;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope60;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope61;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope62;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope63;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope64;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope65;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope66;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope67;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope68;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope69;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope70;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope71;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope72;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope73;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope74;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope75;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope76;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope77;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope78;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope79;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope80;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope81;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope82;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope83;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope84;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope85;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope86;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope87;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope88;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope89;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope90;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope91;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope92;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope93;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope94;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope95;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope96;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope97;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope98;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope99;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope100;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope101;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope102;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope103;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope104;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope105;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope106;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope107;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope108;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope109;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope110;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope111;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope112;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope113;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope114;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope115;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope116;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope117;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope118;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope119;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope120;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope121;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope122;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope123;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope124;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope125;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope126;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope127;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope128;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope129;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope130;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope131;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope132;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope133;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope134;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope135;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope136;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope137;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope138;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope139;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope140;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope141;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope142;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope143;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope144;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope145;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope146;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope147;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope148;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope149;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope150;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope151;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope152;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope153;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope154;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope155;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope156;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope157;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope158;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope159;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope160;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope161;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope162;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope163;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope164;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope165;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope166;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope167;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope168;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope169;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope170;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope171;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope172;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope173;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope174;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope175;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope176;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope177;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope178;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope179;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope180;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope181;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope182;
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope183;
        /// <summary>
        /// The last slot, _scope184, which brings the total to 185. Code that picks slots by number
        /// must stay within 0 to 184, because there is no array or bounds check, only separately
        /// named fields.
        /// </summary>
        public global::Microsoft.Maui.Controls.Internals.NameScope _scope184;
    }
}
