/*
 * Plain view-model types for list pages: a menu entry with its target page type, and a group of
 * linked school roles with a title and button settings.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.models
{
    class ListViewItem
    {
        public string Title { get; set; }
        public Type TargetType { get; set; }
        public string Value { get; set; }
    }
    class ListViewItemGroup : List<APPUser_Child>
    {
        public string Title { get; set; }
        public string BtnText { get; set; }
        public string BtnPaeam { get; set; }
    }
}
