/*
 * Warns that the application is offline and lets the user re-check the connection. The state is
 * read from clientService at initialization; while online only an empty div renders, and while
 * offline an alert with a retry button renders inside a LoadingBox.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;

namespace TalriNo.SharedUI.Pages.Trips.Components;

public class OfflineCheck : JSComponentBase
{
	private bool isOnline = true;
	private LoadingBox loadingBox;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		if (!isOnline)
		{
			builder.OpenComponent<LoadingBox>(1);
			builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
			{
				content.OpenElement(3, "div");
				content.AddAttribute(4, "class", "alert alert-danger mt-2");
				content.AddAttribute(5, "role", "alert");
				content.AddMarkupContent(6, "<p>\r\n                    Application is offline\r\n            </p>\r\n            \r\n            ");
				content.OpenElement(7, "button");
				content.AddAttribute(8, "class", "btn btn-primary");
				content.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TryConnection));
				content.AddContent(10, "Try connection");
				content.CloseElement();
				content.CloseElement();
			}));
			// This reference exists only while the offline branch renders, which is also the only
			// time the retry button that uses it is on screen.
			builder.AddComponentReferenceCapture(11, value => loadingBox = (LoadingBox)value);
			builder.CloseComponent();
		}
		builder.CloseElement();
	}

	protected override async Task OnInitializedAsync()
	{
		isOnline = clientService.IsOnline();
	}

	private async Task TryConnection()
	{
		this.loadingBox.Start();
		// The spinner stays up for two seconds before the check; after the handler returns the
		// component renders again and drops the alert if now online.
		await Task.Delay(2000);
		isOnline = clientService.IsOnline();
		this.loadingBox.Stop();
	}
}
