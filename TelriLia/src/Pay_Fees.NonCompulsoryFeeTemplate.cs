/*
 * Builds the list cell for one non-compulsory fee row: a four-column grid with a gray divider
 * below it. Its header labels, teal rules, value labels and action area all take their text,
 * visibility or grid row from properties of the row's binding context. A tap on the add image is
 * routed to the owning page's handler through root, so root has to be set before a cell is built.
 */
using System.Net.Http;
using Newtonsoft.Json;
using SQLite;
using Rg.Plugins.Popup.Services;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using Plugin.Connectivity;

namespace TelriLia
{
    public partial class Pay_Fees : ContentPage
    {
        private sealed partial class NonCompulsoryFeeTemplate
        {
            /// <summary>
            /// Owning page. LoadDataTemplate dereferences it to attach the tap handler, so it must
            /// be non-null before the first cell is created.
            /// </summary>
            internal Pay_Fees root;

            /// <summary>
            /// Returns object so it can serve as a cell factory. Each call builds a fresh cell with
            /// its own controls and handler subscription.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var layout = new StackLayout { Padding = new Thickness(0, 0, 0, 10) };
                var grid = new Grid { ColumnSpacing = 10 };
                // Row spacing comes from the bound item, so each row object sets the gap between
                // its header, rule and value rows.
                grid.SetBinding(Grid.RowSpacingProperty, "row_Spacing");
                // Fixed widths of 140, 70, 35 and 45, plus three 10-unit column gaps, make each
                // grid 320 units wide.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(140) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45) });

                // Headers always occupy row 0, one per column, with their text taken from
                // properties h1 to h4.
                string[] heads = { "h1", "h2", "h3", "h4" };
                for (int i = 0; i < heads.Length; i++)
                {
                    var head = new Label { TextColor = Color.Black, FontAttributes = FontAttributes.Bold };
                    head.SetBinding(Label.TextProperty, heads[i]);
                    Grid.SetRow(head, 0);
                    Grid.SetColumn(head, i);
                    grid.Children.Add(head);
                }

                // One teal rule sits under each of the four columns in row 1, and all four are
                // shown or hidden together through "isvis".
                for (int i = 0; i < 4; i++)
                {
                    var line = new BoxView
                    {
                        HeightRequest = 2,
                        HorizontalOptions = LayoutOptions.Fill,
                        BackgroundColor = Color.FromHex("#009688"),
                        VerticalOptions = LayoutOptions.Start
                    };
                    Grid.SetRow(line, 1);
                    Grid.SetColumn(line, i);
                    line.SetBinding(VisualElement.IsVisibleProperty, "isvis");
                    grid.Children.Add(line);
                }

                // Only three values are bound, filling columns 0 to 2, because column 3 holds the
                // action area.
                string[] values = { "particular", "amt_yr", "amount" };
                for (int i = 0; i < values.Length; i++)
                {
                    var value = new Label { TextColor = Color.Black };
                    value.SetBinding(Label.TextProperty, values[i]);
                    // The row index is bound, so the item decides which grid row its values and
                    // action area occupy.
                    value.SetBinding(Grid.RowProperty, "grid_row");
                    Grid.SetColumn(value, i);
                    grid.Children.Add(value);
                }

                var action = new StackLayout { HeightRequest = 20, HorizontalOptions = LayoutOptions.StartAndExpand };
                action.SetBinding(Grid.RowProperty, "grid_row");
                Grid.SetColumn(action, 3);

                var imgHolder = new StackLayout { WidthRequest = 20 };
                // The add image and the "paid" label have separate visibility bindings, so a row
                // can show either one, both or neither.
                imgHolder.SetBinding(VisualElement.IsVisibleProperty, "is_img_isvisi");
                var addImg = new Image { Source = ImageSource.FromFile("add_sign.png") };
                var tap = new TapGestureRecognizer();
                // Every cell subscribes the same page handler, and the tapped image is the one
                // raising the event.
                tap.Tapped += root.TapGestureRecognizer_Tapped_1;
                addImg.GestureRecognizers.Add(tap);
                imgHolder.Children.Add(addImg);
                action.Children.Add(imgHolder);

                var lblHolder = new StackLayout();
                lblHolder.SetBinding(VisualElement.IsVisibleProperty, "is_lbl_isvisi");
                lblHolder.Children.Add(new Label { Text = "paid", HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.Black });
                action.Children.Add(lblHolder);

                grid.Children.Add(action);
                layout.Children.Add(grid);

                // A thin gray line below the grid separates consecutive cells.
                layout.Children.Add(new BoxView
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.Fill,
                    BackgroundColor = Color.Gray,
                    VerticalOptions = LayoutOptions.End
                });

                cell.View = layout;
                return cell;
            }
        }
    }
}
