/*
 * Routes each address to a page inside MainLayout. A matched page goes through AuthorizeRouteView,
 * which renders RedirectToLogin when the cascaded state refuses it. An address with no page
 * renders a short markup message instead.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace KafkaSender.Components;

/// <summary>
/// The root component. AuthorizeRouteView enforces [Authorize] on the pages, and sends a user
/// without a token to the sign-in page.
/// </summary>
public class App : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Router>(0);
        builder.AddAttribute(1, nameof(Router.AppAssembly), typeof(App).Assembly);
        // Router calls this fragment with the matched route, and AuthorizeRouteView checks that
        // page against the cascaded authentication state.
        builder.AddAttribute(2, nameof(Router.Found), (RenderFragment<RouteData>)(routeData => found =>
        {
            found.OpenComponent<AuthorizeRouteView>(0);
            found.AddAttribute(1, nameof(AuthorizeRouteView.RouteData), routeData);
            found.AddAttribute(2, nameof(AuthorizeRouteView.DefaultLayout), typeof(MainLayout));
            // The state argument is ignored, so every refusal ends in the same redirect.
            found.AddAttribute(3, nameof(AuthorizeRouteView.NotAuthorized), (RenderFragment<AuthenticationState>)(_ => notAuthorized =>
            {
                notAuthorized.OpenComponent<RedirectToLogin>(0);
                notAuthorized.CloseComponent();
            }));
            found.CloseComponent();
        }));
        builder.AddAttribute(3, nameof(Router.NotFound), (RenderFragment)(notFound =>
        {
            notFound.AddMarkupContent(0, "<p>Страница не найдена</p>");
        }));
        builder.CloseComponent();
    }
}
