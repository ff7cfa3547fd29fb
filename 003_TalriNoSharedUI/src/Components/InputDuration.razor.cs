/*
 * A text box for a duration typed as hours and minutes, exposed as whole seconds through
 * ValueInSeconds. Each keystroke is reduced to digits and reformatted with a colon in
 * DurationString. The ValueInSeconds getter parses that string, and the setter formats seconds
 * back into it and re-renders.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace TalriNo.SharedUI.Components
{
    public class InputDuration: ComponentBase
    {
       
        // Interně držíme textový řetězec
        private string DurationString { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<InputText>(0);
            // OnInput runs on every keystroke, in addition to the two-way binding on ValueChanged.
            builder.AddComponentParameter(1, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            builder.AddComponentParameter(2, "placeholder", "HH:mm");
            builder.AddComponentParameter(3, "class", "form-control");
            builder.AddComponentParameter(4, "Value", DurationString);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DurationString = value));
            builder.AddComponentParameter(6, "ValueExpression", (Expression<Func<string>>)(() => DurationString));
            builder.CloseComponent();
        }

        // Public vlastnost pro vstup i výstup v sekundách
        public int? ValueInSeconds
        {
            // "1:30" gives 5400 and "2" gives 7200. An empty string makes int.Parse throw, which
            // returns null, and "1:2:3" also gives null. Minutes are not range-checked, so "1:75"
            // gives 8100.
            get
            {
                try
                {
                    var parts = DurationString.Split(':');
                    if (parts.Length == 2)
                    {
                        int hours = int.Parse(parts[0]);
                        int minutes = int.Parse(parts[1]);
                        return hours * 3600 + minutes * 60;
                    }
                    else if (parts.Length == 1)
                    {
                        int hours = int.Parse(parts[0]);
                        return hours * 3600;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch
                {
                    return null;
                }
                
            }
            set
            {
                // 5430 seconds becomes "1:30", because leftover seconds are dropped. Null becomes
                // an empty string.
                DurationString = FormatHoursFromSeconds(value);
                StateHasChanged();
            }
        }

        private void OnInput(ChangeEventArgs e)
        {
            // "0130" becomes "01:30" and "12345" becomes "123:45". "1a2" becomes "12" with no
            // colon, which the getter reads as 12 hours.
            var input = e.Value!.ToString()!;
            // Odstraníme všechny nedovolené znaky
            input = new string(input.Where(char.IsDigit).ToArray());

            // Automaticky vloží dvojtečku mezi HHmm
            if (input.Length > 2)
                input = input.Insert(input.Length - 2, ":");

            DurationString = input;
        }

        private static string FormatHoursFromSeconds(int? seconds)
        {
            if (seconds == null) return "";
            int h = seconds.Value / 3600;
            int m = (seconds.Value % 3600) / 60;
            return $"{h}:{m:D2}";
        }
    }
}
