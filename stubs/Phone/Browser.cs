// Part of the phone stand-in: the browser behind each WebView the phone shows. A page of HTML has
// its scripts run in a JavaScript engine (Jint) with a document that only keeps its elements, since
// nothing is drawn; a web address becomes the view's address but is not fetched. Every navigation
// to an address, a link followed included, raises Navigating first, as the platform does.
using System.Text.RegularExpressions;
using Jint;
using Jint.Native;
using Microsoft.Maui.Handlers;

namespace Phone
{
    public class Browser : WebViewHandler, IWebViewDelegate
    {
        static readonly PropertyMapper<IWebView, Browser> Properties = new PropertyMapper<IWebView, Browser>(Mapper)
        {
            [nameof(IWebView.Source)] = (Handler, View) => View.Source?.Load(Handler)
        };

        static readonly CommandMapper<IWebView, Browser> Commands = new CommandMapper<IWebView, Browser>(CommandMapper)
        {
            [nameof(IWebView.EvaluateJavaScriptAsync)] = (Handler, View, Args) => Handler.Evaluate((EvaluateJavaScriptAsyncRequest)Args)
        };

        Engine mEngine = new Engine();

        public string Address { get; private set; }

        public Browser() : base(Properties, Commands)
        {
        }

        protected override object CreatePlatformView() => new object();

        public void LoadHtml(string Html, string BaseUrl)
        {
            mEngine = new Engine();
            mEngine.Execute("var document = { elements: {}, getElementById: function (id) { return this.elements[id] || (this.elements[id] = { id: id, textContent: '' }); } };");
            foreach (Match lScript in Regex.Matches(Html ?? "", "<script[^>]*>(.*?)</script>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                try
                {
                    mEngine.Execute(lScript.Groups[1].Value);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"[browser] script error: {ex.Message}");
                }
            }
            Address = BaseUrl ?? "about:blank";
            VirtualView.Navigated(WebNavigationEvent.NewPage, Address, WebNavigationResult.Success);
        }

        public void LoadUrl(string Url)
        {
            if (VirtualView.Navigating(WebNavigationEvent.NewPage, Url))
                return;
            mEngine = new Engine();
            Address = Url;
            VirtualView.Navigated(WebNavigationEvent.NewPage, Url, WebNavigationResult.Success);
        }

        /// <summary>
        /// Answers with the script's value as the browser gives it: a string as it is, nothing as
        /// "null".
        /// </summary>
        void Evaluate(EvaluateJavaScriptAsyncRequest Request)
        {
            try
            {
                JsValue lValue = mEngine.Evaluate(Request.Script);
                Request.SetResult(lValue.IsNull() || lValue.IsUndefined() ? "null" : lValue.IsString() ? lValue.AsString() : lValue.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[browser] script error: {ex.Message}");
                Request.SetResult("null");
            }
        }
    }
}
