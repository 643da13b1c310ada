/*
 * Builds a tappable notice card from fixed sample text. A type code picks the title and body, and
 * the card shows a header row and a title row. Tapping the card pushes a detail page that shows
 * the organisation, date, a larger title and the full body.
 */
using System;

namespace SchoolApp.models
{
    /// <summary>
    /// A StackLayout subclass, so the card can be placed directly in any layout.
    /// </summary>
    class ShowMessege : StackLayout
    {
        /// <summary>
        /// Any msgtype other than "1" to "5" leaves the placeholder title and body text unchanged.
        /// </summary>
        public ShowMessege(string msgtype) {

            Label msgSource = new Label { Text = "範例高級中學", HorizontalOptions = LayoutOptions.StartAndExpand };
            Label msgDateStart = new Label {Text = "05/31", HorizontalOptions = LayoutOptions.EndAndExpand};
            Label msgDateEnd = new Label { Text = "05/31", HorizontalOptions = LayoutOptions.EndAndExpand };

            // The image has no source set here, so it takes no visible content until one is
            // assigned.
            Image state = new Image {   };

            // The 16-point title sits in the list row; the 24-point copy is used only on the
            // detail page.
            Label titTitle = new Label { Text = "公告標題一二三四五六", HorizontalOptions = LayoutOptions.StartAndExpand, FontAttributes = FontAttributes.Bold , FontSize=16};
            // The switch below writes each title to both labels so the two views stay in step.
            Label titTitleH = new Label { Text = "公告標題一二三四五六", HorizontalOptions = LayoutOptions.StartAndExpand, FontAttributes = FontAttributes.Bold, FontSize = 24 };
            Label titOrgName = new Label { Text = "教務處", HorizontalOptions = LayoutOptions.EndAndExpand };
            // The start-aligned copy of the organisation name is for the detail page; the
            // end-aligned one sits beside the title in the list row.
            Label titOrgNameH = new Label { Text = "教務處", HorizontalOptions = LayoutOptions.StartAndExpand };

            Label text = new Label { Text = "公告內容一二三四五六七八九十十一十二時三十四十五公告內容一二三四五六七八九十十一十二時三十四十五", FontSize = 14 };

            // Each case sets the small title, the large title and the body together; the body uses
            // Environment.NewLine to separate numbered items.
            switch (msgtype)
            {
                case "1":
                    titTitle.Text = "教育部108年公費留學考試簡章";
                    titTitleH.Text = "教育部108年公費留學考試簡章";
                    text.Text = "教育部108年公費留學考試簡章已公布於教育部網站，考試科目、報名方式及日期、公告錄取時間如下：" + Environment.NewLine +
                        "一、考試科目：國文作文與專門科目2科，共3科。" + Environment.NewLine +
                        "二、報名方式及日期：一律採網路線上填寫報名表及上傳報名應繳表件，報名日期自108年7月26日上午8時至108年8月9日下午5時止，逾時則不得再上網填報或上傳報名資料。詳情請詳閱考試簡章。…";
                    break;              
                case "2":
                    titTitle.Text = "親子天下2019教育創新國際年會通知";
                    titTitleH.Text = "親子天下2019教育創新國際年會通知";
                    text.Text = "一、親子天下2019教育創新國際年會，特以「素養深學習」為主題，邀請到美國、芬蘭、新加坡及香港等全球教育專家學者，以及來自教育現場、產業界、非營利機構等，近50位教育創新領袖及實踐者，共同參與為期近一周，包含10場大型教育論壇與13場工作坊之千人教育盛會。動員兩岸三地創新教育生態圈，聚焦討論未來人才與學校教育的對接，以及素養導向的跨域學習如何落地實踐。敬請蒞臨與會、共同攜手，打造AI時代的新教育、新人才。" + Environment.NewLine +
                        "二、活動場次：2019年9月25日(三)台北場。若是教師身分請務必上全教網登錄研習代碼：2675539。本活動僅需登錄一個研習代碼即可。教師若未登錄研習代碼將無法核發研習時數。";
                    break;
                case "3":
                    titTitle.Text = "107學年度畢業典禮公告事項";
                    titTitleH.Text = "107學年度畢業典禮公告事項";
                    text.Text = "本校107學年度畢業典禮採日、夜間部統籌辦理，訂於108年6月15日（星期六）、6月16日（星期日）兩天於本校設計禮堂實施，活動主軸區分畢業班班敘、校園巡禮、畢業典禮三部份依序進行。";
                    break;
                case "4":
                    titTitle.Text = "扣款失敗通知";
                    titTitleH.Text = "扣款失敗通知";
                    text.Text = "親愛的家長您好，小明的學費收到扣款失敗通知，提醒您，於ｘ月ｘ日前將費用存入於您的繳款帳號ｘｘｘｘ以利扣款，謝謝您";
                    break;
                case "5":
                    titTitle.Text = "小黑蚊防治通知";
                    titTitleH.Text = "小黑蚊防治通知";
                    text.Text = "1.近期校區小黑蚊肆虐,本處已請廠商噴藥,惟近日氣候不佳,時降大雨,無法施作." + Environment.NewLine +
                              "2.\"小黑蚊\"已是區域性問題,且目前無有效防治方法,為避免被叮咬,請盡量穿著長衣褲." + Environment.NewLine +
                              "3.如被叮咬,請以手拍切勿手抓, 以免皮膚紅腫.並可至衛保組(行政大樓1樓)索取藥膏擦拭." + Environment.NewLine +
                              "4.若有衛教問題請洽學務處衛保組";
                    break;
            }

            // Header row for the list view: source name, start date and the state image.
            StackLayout title = new StackLayout { Orientation = StackOrientation.Horizontal,  };
            {
                title.Children.Add(msgSource);
                title.Children.Add(msgDateStart);
                title.Children.Add(state);
            }

            // Second list row: the title on the left and the organisation name pushed to the
            // right.
            StackLayout orgDate = new StackLayout { Orientation = StackOrientation.Horizontal, };
            {
                orgDate.Children.Add(titTitle);
                orgDate.Children.Add(titOrgName);
            }

            // Detail-page row: the organisation name followed by the end date.
            StackLayout titOrgDate = new StackLayout { Orientation = StackOrientation.Horizontal, };
            {
                titOrgDate.Children.Add(titOrgNameH);
                titOrgDate.Children.Add(msgDateEnd);
            }


            StackLayout titName = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(1, 5, 1, 5) };
            {
                titName.Children.Add(titTitleH);
            }

            // Detail content, built once here and reused as the body of each page the tap pushes.
            StackLayout infLay = new StackLayout { Padding = new Thickness(5, 5, 5, 5), HorizontalOptions = LayoutOptions.Fill };
            infLay.Children.Add(titOrgDate);
            infLay.Children.Add(titName);
            infLay.Children.Add(text);

            this.Padding = new Thickness(5, 5, 5, 5);
            this.HorizontalOptions = LayoutOptions.Fill;
            // Only the header row and the title row are added to the card itself; the body text
            // appears only after a tap.
            this.Children.Add(title);
            this.Children.Add(orgDate);

            // Event
            this.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The push is not awaited, so the command returns before the navigation
                    // finishes.
                    Navigation.PushAsync(new ContentPage { Title = "訊息內容", Content = infLay });

                })
            });
        }
    }
}
