/*
 * Builds the page's view tree in code: a title, a single-selection calendar, two time-period rows
 * and a delete/validate button bar, all bound to a new DateTimeViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfCalendar.XForms;
using SwitchApp.Tools.Style;
using SwitchApp.ViewModel;
using Rg.Plugins.Popup.Services;
using Acr.UserDialogs;
using Newtonsoft.Json;
using XFShapeView;
using SwitchApp.Control;

namespace SwitchApp.Page.CommandSwitch
{
	public partial class SpecialCalendarPage : ContentPage
	{
		private SfCalendar calendar;
		private StackLayout sl1, sl2, stackLayoutIOS1, stackLayoutIOS2;
		private Grid Grid01, Grid02;
		private ShapeView svCircleStart01, svCircleEnd01, svCircleStart02, svCircleEnd02;
		private Label btSt01, btEn01, btSt02, btEn02;
		/// <summary>
		/// Each picker shares a grid cell with its time label and binds SelectedItem to a matching
		/// view-model property.
		/// </summary>
		private CustomTimePicker pcSt01, pcEn01, pcSt02, pcEn02;
		private RangeSliderCustomRender rangeSlider1, rangeSlider2;
		private Button btnDelete, btnValidate;

		private static string Translate(string key)
		{
			return (string)new TranslateExtension { Text = key }.ProvideValue(null);
		}

		private void InitializeComponent()
		{
			double smallLabelSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
			double mediumLabelSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

			BindingContext = new DateTimeViewModel();

			var rootLayout = new StackLayout { Margin = new Thickness(5, 0, 5, 0) };

			var mainGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
			mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(6, GridUnitType.Star) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(37, GridUnitType.Star) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(24, GridUnitType.Star) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(24, GridUnitType.Star) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Star) });

			// Title
			var titleLabel = new Label
			{
				Text = Translate("SpecialPage_Title"),
				Margin = new Thickness(0),
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetColumn(titleLabel, 0);
			Grid.SetRow(titleLabel, 0);
			mainGrid.Children.Add(titleLabel);

			// Calendar
			calendar = new SfCalendar
			{
				TransitionMode = Syncfusion.SfCalendar.XForms.TransitionMode.Card,
				SelectionMode = Syncfusion.SfCalendar.XForms.SelectionMode.SingleSelection,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0),
				HeaderHeight = 25
			};
			Grid.SetColumn(calendar, 0);
			Grid.SetRow(calendar, 1);
			mainGrid.Children.Add(calendar);

			// First time period
			var period1Layout = new StackLayout
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0)
			};
			Grid.SetColumn(period1Layout, 0);
			Grid.SetRow(period1Layout, 2);
			period1Layout.Children.Add(new Label
			{
				Text = Translate("DailyPage_TimePeriod1"),
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = smallLabelSize,
				FontAttributes = FontAttributes.Bold
			});

			sl1 = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center
			};

			Grid01 = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid01.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			Grid01.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
			Grid01.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			Grid01.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
			Grid01.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			Grid01.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			Grid01.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
			Grid01.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var start1Label = new Label
			{
				Text = Translate("General_Start_Label"),
				FontSize = smallLabelSize,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetColumn(start1Label, 0);
			Grid.SetRow(start1Label, 0);
			Grid01.Children.Add(start1Label);

			svCircleStart01 = new ShapeView
			{
				ShapeType = ShapeType.Box,
				CornerRadius = 25,
				Color = SwitchColor.ButtonBlue,
				Padding = new Thickness(5, 0, 5, 0),
				HeightRequest = 40,
				WidthRequest = 200,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(svCircleStart01, 0);
			Grid.SetColumn(svCircleStart01, 1);
			var svCircleStart01Tap = new TapGestureRecognizer();
			svCircleStart01Tap.Tapped += btSt01_Clicked;
			svCircleStart01.GestureRecognizers.Add(svCircleStart01Tap);

			var start01Grid = new Grid();
			btSt01 = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				BackgroundColor = Color.Transparent,
				TextColor = Color.White,
				Text = "00:00",
				FontSize = smallLabelSize,
				FontAttributes = FontAttributes.Bold,
				WidthRequest = 200
			};
			var btSt01Tap = new TapGestureRecognizer();
			btSt01Tap.Tapped += btSt01_Clicked;
			btSt01.GestureRecognizers.Add(btSt01Tap);
			start01Grid.Children.Add(btSt01);

			pcSt01 = new CustomTimePicker
			{
				ColumnHeaderHeight = 40,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				PickerHeight = 300,
				PickerMode = Syncfusion.SfPicker.XForms.PickerMode.Dialog,
				PickerWidth = 300
			};
			pcSt01.SetBinding(Syncfusion.SfPicker.XForms.SfPicker.SelectedItemProperty, new Binding("PickerDateSt01"));
			start01Grid.Children.Add(pcSt01);
			svCircleStart01.Content = start01Grid;
			Grid01.Children.Add(svCircleStart01);

			var separator1Label = new Label
			{
				Text = "--",
				FontSize = smallLabelSize,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetColumn(separator1Label, 2);
			Grid.SetRow(separator1Label, 0);
			Grid01.Children.Add(separator1Label);

			svCircleEnd01 = new ShapeView
			{
				ShapeType = ShapeType.Box,
				CornerRadius = 25,
				Padding = new Thickness(5, 0, 5, 0),
				HeightRequest = 40,
				WidthRequest = 200,
				Color = SwitchColor.ButtonBlue,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(svCircleEnd01, 0);
			Grid.SetColumn(svCircleEnd01, 3);
			var svCircleEnd01Tap = new TapGestureRecognizer();
			svCircleEnd01Tap.Tapped += btEn01_Clicked;
			svCircleEnd01.GestureRecognizers.Add(svCircleEnd01Tap);

			var end01Grid = new Grid();
			btEn01 = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				BackgroundColor = Color.Transparent,
				TextColor = Color.White,
				Text = "00:00",
				FontSize = smallLabelSize,
				FontAttributes = FontAttributes.Bold,
				WidthRequest = 200
			};
			var btEn01Tap = new TapGestureRecognizer();
			btEn01Tap.Tapped += btEn01_Clicked;
			btEn01.GestureRecognizers.Add(btEn01Tap);
			end01Grid.Children.Add(btEn01);

			pcEn01 = new CustomTimePicker
			{
				ColumnHeaderHeight = 40,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				PickerHeight = 300,
				PickerMode = Syncfusion.SfPicker.XForms.PickerMode.Dialog,
				PickerWidth = 300
			};
			pcEn01.SetBinding(Syncfusion.SfPicker.XForms.SfPicker.SelectedItemProperty, new Binding("PickerDateEn01"));
			end01Grid.Children.Add(pcEn01);
			svCircleEnd01.Content = end01Grid;
			Grid01.Children.Add(svCircleEnd01);

			var end1Label = new Label
			{
				Text = Translate("General_End_Label"),
				FontSize = smallLabelSize,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetColumn(end1Label, 4);
			Grid.SetRow(end1Label, 0);
			Grid01.Children.Add(end1Label);

			var delete1Layout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetColumn(delete1Layout, 5);
			Grid.SetRow(delete1Layout, 0);
			var delete1LayoutTap = new TapGestureRecognizer();
			delete1LayoutTap.Tapped += onDel1Tapped;
			delete1LayoutTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			delete1Layout.GestureRecognizers.Add(delete1LayoutTap);

			var delete1Image = new Image
			{
				Source = ImageSource.FromFile("switch_bt_croix_supp.png"),
				Margin = new Thickness(10, 10, 10, 10)
			};
			var delete1ImageTap = new TapGestureRecognizer();
			delete1ImageTap.Tapped += onDel1Tapped;
			delete1Image.GestureRecognizers.Add(delete1ImageTap);
			delete1Layout.Children.Add(delete1Image);
			Grid01.Children.Add(delete1Layout);

			rangeSlider1 = new RangeSliderCustomRender
			{
				VerticalOptions = LayoutOptions.Start,
				IsVisible = true,
				Orientation = Syncfusion.SfRangeSlider.XForms.Orientation.Horizontal
			};
			Grid.SetColumnSpan(rangeSlider1, 6);
			Grid.SetRow(rangeSlider1, 1);
			Grid01.Children.Add(rangeSlider1);

			stackLayoutIOS1 = new StackLayout
			{
				BackgroundColor = Color.Transparent,
				IsVisible = false
			};
			Grid.SetColumnSpan(stackLayoutIOS1, 6);
			Grid.SetRow(stackLayoutIOS1, 1);
			Grid01.Children.Add(stackLayoutIOS1);

			sl1.Children.Add(Grid01);
			period1Layout.Children.Add(sl1);
			mainGrid.Children.Add(period1Layout);

			// Second time period
			var period2Layout = new StackLayout { Padding = new Thickness(0, 5, 0, 0) };
			Grid.SetColumn(period2Layout, 0);
			Grid.SetRow(period2Layout, 3);
			period2Layout.Children.Add(new Label
			{
				Text = Translate("DailyPage_TimePeriod2"),
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = smallLabelSize,
				FontAttributes = FontAttributes.Bold
			});

			sl2 = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center
			};

			Grid02 = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid02.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			Grid02.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
			Grid02.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			Grid02.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
			Grid02.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			Grid02.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			Grid02.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
			Grid02.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var start2Label = new Label
			{
				Text = Translate("General_Start_Label"),
				FontSize = smallLabelSize,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetColumn(start2Label, 0);
			Grid.SetRow(start2Label, 0);
			Grid02.Children.Add(start2Label);

			svCircleStart02 = new ShapeView
			{
				ShapeType = ShapeType.Box,
				CornerRadius = 25,
				Padding = new Thickness(5, 0, 5, 0),
				HeightRequest = 40,
				WidthRequest = 200,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Color = SwitchColor.ButtonBlue
			};
			Grid.SetRow(svCircleStart02, 0);
			Grid.SetColumn(svCircleStart02, 1);
			var svCircleStart02Tap = new TapGestureRecognizer();
			svCircleStart02Tap.Tapped += btSt02_Clicked;
			svCircleStart02.GestureRecognizers.Add(svCircleStart02Tap);

			var start02Grid = new Grid();
			btSt02 = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				BackgroundColor = Color.Transparent,
				TextColor = Color.White,
				Text = "00:00",
				FontSize = smallLabelSize,
				FontAttributes = FontAttributes.Bold,
				WidthRequest = 200
			};
			var btSt02Tap = new TapGestureRecognizer();
			btSt02Tap.Tapped += btSt02_Clicked;
			btSt02.GestureRecognizers.Add(btSt02Tap);
			start02Grid.Children.Add(btSt02);

			pcSt02 = new CustomTimePicker
			{
				ColumnHeaderHeight = 40,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				PickerHeight = 300,
				PickerMode = Syncfusion.SfPicker.XForms.PickerMode.Dialog,
				PickerWidth = 300
			};
			pcSt02.SetBinding(Syncfusion.SfPicker.XForms.SfPicker.SelectedItemProperty, new Binding("PickerDateSt02"));
			start02Grid.Children.Add(pcSt02);
			svCircleStart02.Content = start02Grid;
			Grid02.Children.Add(svCircleStart02);

			var separator2Label = new Label
			{
				Text = "---",
				FontSize = mediumLabelSize,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetColumn(separator2Label, 2);
			Grid.SetRow(separator2Label, 0);
			Grid02.Children.Add(separator2Label);

			svCircleEnd02 = new ShapeView
			{
				ShapeType = ShapeType.Box,
				CornerRadius = 25,
				Padding = new Thickness(5, 0, 5, 0),
				HeightRequest = 40,
				WidthRequest = 200,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Color = SwitchColor.ButtonBlue
			};
			Grid.SetRow(svCircleEnd02, 0);
			Grid.SetColumn(svCircleEnd02, 3);
			var svCircleEnd02Tap = new TapGestureRecognizer();
			svCircleEnd02Tap.Tapped += btEn02_Clicked;
			svCircleEnd02.GestureRecognizers.Add(svCircleEnd02Tap);

			var end02Grid = new Grid();
			btEn02 = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				BackgroundColor = Color.Transparent,
				TextColor = Color.White,
				Text = "00:00",
				FontSize = smallLabelSize,
				FontAttributes = FontAttributes.Bold,
				WidthRequest = 200
			};
			var btEn02Tap = new TapGestureRecognizer();
			btEn02Tap.Tapped += btEn02_Clicked;
			btEn02.GestureRecognizers.Add(btEn02Tap);
			end02Grid.Children.Add(btEn02);

			pcEn02 = new CustomTimePicker
			{
				ColumnHeaderHeight = 40,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				PickerHeight = 300,
				PickerMode = Syncfusion.SfPicker.XForms.PickerMode.Dialog,
				PickerWidth = 300
			};
			pcEn02.SetBinding(Syncfusion.SfPicker.XForms.SfPicker.SelectedItemProperty, new Binding("PickerDateEn02"));
			end02Grid.Children.Add(pcEn02);
			svCircleEnd02.Content = end02Grid;
			Grid02.Children.Add(svCircleEnd02);

			var end2Label = new Label
			{
				Text = Translate("General_End_Label"),
				FontSize = smallLabelSize,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetColumn(end2Label, 4);
			Grid.SetRow(end2Label, 0);
			Grid02.Children.Add(end2Label);

			var delete2Layout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetColumn(delete2Layout, 5);
			Grid.SetRow(delete2Layout, 0);
			var delete2LayoutTap = new TapGestureRecognizer();
			delete2LayoutTap.Tapped += onDel2Tapped;
			delete2LayoutTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			delete2Layout.GestureRecognizers.Add(delete2LayoutTap);

			var delete2Image = new Image
			{
				Source = ImageSource.FromFile("switch_bt_croix_supp.png"),
				Margin = new Thickness(10, 10, 10, 10)
			};
			var delete2ImageTap = new TapGestureRecognizer();
			delete2ImageTap.Tapped += onDel2Tapped;
			delete2ImageTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			delete2Image.GestureRecognizers.Add(delete2ImageTap);
			delete2Layout.Children.Add(delete2Image);
			Grid02.Children.Add(delete2Layout);

			rangeSlider2 = new RangeSliderCustomRender
			{
				VerticalOptions = LayoutOptions.Start,
				IsVisible = true,
				Orientation = Syncfusion.SfRangeSlider.XForms.Orientation.Horizontal
			};
			Grid.SetColumnSpan(rangeSlider2, 6);
			Grid.SetRow(rangeSlider2, 1);
			Grid02.Children.Add(rangeSlider2);

			stackLayoutIOS2 = new StackLayout
			{
				BackgroundColor = Color.Transparent,
				IsVisible = false
			};
			Grid.SetColumnSpan(stackLayoutIOS2, 6);
			Grid.SetRow(stackLayoutIOS2, 1);
			Grid02.Children.Add(stackLayoutIOS2);

			sl2.Children.Add(Grid02);
			period2Layout.Children.Add(sl2);
			mainGrid.Children.Add(period2Layout);

			// Buttons
			var buttonsLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(5, 0, 5, 0),
				VerticalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal
			};
			Grid.SetColumn(buttonsLayout, 0);
			Grid.SetRow(buttonsLayout, 4);

			btnDelete = new Button
			{
				Text = Translate("SpecialPage_DeleteButton"),
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
				WidthRequest = 150,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			btnDelete.Clicked += btnDelete_Clicked;
			buttonsLayout.Children.Add(btnDelete);

			btnValidate = new Button
			{
				Text = Translate("SpecialPage_ValidateButton"),
				WidthRequest = 150,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			btnValidate.Clicked += btnValidate_Clicked;
			buttonsLayout.Children.Add(btnValidate);
			mainGrid.Children.Add(buttonsLayout);

			rootLayout.Children.Add(mainGrid);
			Content = rootLayout;
		}
	}
}
