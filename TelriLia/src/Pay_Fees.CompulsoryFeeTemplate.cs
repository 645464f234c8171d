/*
 * Builds in code the list cell for one fee row: a four-column grid whose header texts, red
 * underlines, values, row positions and paid-status indicators are all bound to properties of the
 * item the cell shows. LoadDataTemplate on the nested template returns a cell from
 * CreateFeeRowCell, which puts together the pieces made by the header, line and value helpers.
 * Headers sit in grid row 0 and underlines in row 1. The values and the status column take their
 * row from the item's "grid_row" property.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Newtonsoft.Json;
using ImageCircle.Forms.Plugin.Abstractions;

namespace TelriLia
{
    public partial class Pay_Fees : ContentPage
    {
        private sealed class CompulsoryFeeTemplate
        {
            internal Pay_Fees root;
            /// <summary>
            /// Each call builds a new cell, so rows never share view instances.
            /// </summary>
            internal object LoadDataTemplate()
            {
                return CreateFeeRowCell();
            }
        }

        /// <summary>
        /// Layout: the grid holds headers, underlines, three value labels and a status column,
        /// followed by a one-unit gray separator, all wrapped in a ViewCell.
        /// </summary>
        private static ViewCell CreateFeeRowCell()
        {
            StackLayout rowLayout = new StackLayout();
            rowLayout.Padding = new Thickness(0, 0, 0, 10);

            Grid feeGrid = new Grid();
            // Row spacing comes from the item, so each row can set the gap between header,
            // underline and value rows.
            feeGrid.SetBinding(Grid.RowSpacingProperty, "row_Spacing");
            feeGrid.ColumnSpacing = 20;
            // Fixed widths of 140, 70, 35 and 45 plus three 20-unit gaps make the grid 350 units
            // wide.
            feeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(140) });
            feeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
            feeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
            feeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45) });

            feeGrid.Children.Add(CreateHeaderLabel("h1", 0));
            feeGrid.Children.Add(CreateHeaderLabel("h2", 1));
            feeGrid.Children.Add(CreateHeaderLabel("h3", 2));
            feeGrid.Children.Add(CreateHeaderLabel("h4", 3));

            feeGrid.Children.Add(CreateHeaderLine(0));
            feeGrid.Children.Add(CreateHeaderLine(1));
            feeGrid.Children.Add(CreateHeaderLine(2));
            feeGrid.Children.Add(CreateHeaderLine(3));

            // Only columns 0 to 2 get text values; column 3 is used by the status stack built
            // below.
            feeGrid.Children.Add(CreateValueLabel("particular", 0));
            feeGrid.Children.Add(CreateValueLabel("amt_yr", 1));
            feeGrid.Children.Add(CreateValueLabel("amount", 2));

            StackLayout statusLayout = new StackLayout();
            statusLayout.HeightRequest = 20;
            statusLayout.HorizontalOptions = LayoutOptions.StartAndExpand;
            // The status stack is bound to the same "grid_row" as the value labels, so it stays on
            // their row.
            statusLayout.SetBinding(Grid.RowProperty, "grid_row");
            Grid.SetColumn(statusLayout, 3);

            StackLayout tickLayout = new StackLayout();
            tickLayout.WidthRequest = 20;
            // The tick and the "paid" text each follow their own boolean, so an item can show
            // both, either one or neither.
            tickLayout.SetBinding(VisualElement.IsVisibleProperty, "is_img_isvisi");
            Image tickImage = new Image();
            tickImage.Source = "done_tick.png";
            tickLayout.Children.Add(tickImage);
            statusLayout.Children.Add(tickLayout);

            StackLayout paidLayout = new StackLayout();
            paidLayout.SetBinding(VisualElement.IsVisibleProperty, "is_lbl_isvisi");
            Label paidLabel = new Label();
            paidLabel.Text = "paid";
            paidLabel.HorizontalTextAlignment = TextAlignment.Start;
            paidLabel.TextColor = Color.Black;
            paidLayout.Children.Add(paidLabel);
            statusLayout.Children.Add(paidLayout);

            feeGrid.Children.Add(statusLayout);
            rowLayout.Children.Add(feeGrid);

            BoxView separator = new BoxView();
            separator.HeightRequest = 1;
            separator.HorizontalOptions = LayoutOptions.Fill;
            separator.BackgroundColor = Color.Gray;
            separator.VerticalOptions = LayoutOptions.End;
            rowLayout.Children.Add(separator);

            ViewCell cell = new ViewCell();
            cell.View = rowLayout;
            return cell;
        }

        /// <summary>
        /// Bold label in grid row 0 whose text comes from the given binding path.
        /// </summary>
        private static Label CreateHeaderLabel(String path, int column)
        {
            Label headerLabel = new Label();
            headerLabel.SetBinding(Label.TextProperty, path);
            Grid.SetRow(headerLabel, 0);
            Grid.SetColumn(headerLabel, column);
            headerLabel.TextColor = Color.Black;
            headerLabel.FontAttributes = FontAttributes.Bold;
            return headerLabel;
        }

        /// <summary>
        /// Two-unit red bar in grid row 1, shown or hidden by the item's "isvis" property.
        /// </summary>
        private static BoxView CreateHeaderLine(int column)
        {
            BoxView headerLine = new BoxView();
            headerLine.HeightRequest = 2;
            Grid.SetRow(headerLine, 1);
            Grid.SetColumn(headerLine, column);
            headerLine.HorizontalOptions = LayoutOptions.Fill;
            headerLine.SetBinding(VisualElement.IsVisibleProperty, "isvis");
            headerLine.BackgroundColor = Color.FromHex("#F44336");
            headerLine.VerticalOptions = LayoutOptions.Start;
            return headerLine;
        }

        private static Label CreateValueLabel(String path, int column)
        {
            Label valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, path);
            // The row is bound rather than fixed, so the item decides which grid row its value
            // occupies.
            valueLabel.SetBinding(Grid.RowProperty, "grid_row");
            Grid.SetColumn(valueLabel, column);
            valueLabel.TextColor = Color.Black;
            return valueLabel;
        }
    }
}
