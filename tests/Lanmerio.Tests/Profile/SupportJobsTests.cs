/*
 * Drives a freshly started app through its support screens and checks two things: the screen dumps
 * that WaitForText returns, and what the backend reports it has received at its /_test paths. Each
 * test starts its own app and signs in past the tour. It then alternates touch lines with waits.
 * Received reads the backend once and does not wait, so a "[]" check is only meaningful after the
 * screen has already settled. The chat test posts an operator message straight to the backend. The
 * call test captures console output to see the dial intent.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Lanmerio.Backend;
using Lanmerio.Tests.Catalog;
using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;

namespace Lanmerio.Tests.Profile
{
    /// <summary>Info pages, FAQ and tutorials, the support chat, feedback and the call, each in an app started as the host starts it.</summary>
    [Collection(AppCollection.Name)]
    public sealed class SupportJobsTests
    {
        [Fact]
        public void TheProfileAndTheLoyaltyTabOpenTheirFaqATutorialAndAnInfoPage()
        {
            // Each test owns its app and backend. Disposing the app stops both and restores the
            // environment variables it changed.
            using var app = new StartedApp();
            app.SignInPastTheTour();
            app.Touch("tap cashback_tabbar_item");
            app.WaitForText("navigationFaq");
            app.Touch("tap navigationFaq");
            // WaitForText returns the whole screen dump once the text appears, or the last dump
            // after the timeout, so Contains fails if the text never appeared.
            Assert.Contains("faqQuestionText TextView \"1. Как списать баллы?\" Visible", app.WaitForText("faqQuestionText"));

            app.Touch("back", "tap profile_tabbar_item", "tap helpFAQView", "tap faqQuestionText 1");
            // The wait keys on the end of the answer, so the screen is read only once the whole
            // answer text is shown.
            Assert.Contains("faqAnswerText TextView \"Откройте заказ и нажмите «Отменить».\" Visible", app.WaitForText("«Отменить».\" Visible"));

            app.Touch("back", "tap helpTutorialsView", "tap \"Как сделать заказ\"");
            Assert.Contains("toolbarTitleTextView TextView \"Как сделать заказ\"", app.WaitForText("toolbarTitleTextView"));

            // The two backs leave the tutorial and then the tutorials list, returning to the
            // profile.
            app.Touch("back", "back", "tap aboutDeliveryView", "tap Доставка");
            Assert.Contains("Доставляем с 10:00 до 22:00; от 3000 ₽ бесплатно.", app.WaitForText("Доставляем"));
        }

        [Fact]
        public void AnEmptyChatMessageIsNotSentAndATypedOneReachesTheChat()
        {
            using var app = new StartedApp();
            app.SignInPastTheTour();
            app.Touch("tap profile_tabbar_item", "tap feedbackChatView", "tap text_input_end_icon");
            // Tapping the send icon with an empty input opens the media picker instead of sending.
            Assert.Contains("gallery_label TextView \"Медиатека\" Visible", app.WaitForText("gallery_label"));
            // Nothing was posted, so the backend's chat list is still empty.
            Assert.Equal("[]", Received(app, "/_test/chat"));

            app.Touch("back", "type message_input Здравствуйте", "tap text_input_end_icon");
            Assert.Contains("message_text TextView \"Здравствуйте\"", app.WaitForText("\"Здравствуйте\""));
            // The backend records the message as JSON, with the typed text in its text field.
            Assert.Contains("\"text\":\"Здравствуйте\"", Received(app, "/_test/chat"));

            // The operator's answer was seen in the chat; a message of the operator's while it is closed counts until it is opened.
            app.Touch("back");
            // Posting to the backend's chat path plays an operator message arriving while the chat
            // is closed. The response is not checked.
            using (var client = new HttpClient())
                client.PostAsync(BackendHost.Addresses(app.Backend).First().TrimEnd('/') + "/v2/api/beesender/mob-app-chat-test",
                    new StringContent("{\"type\":\"text\",\"text\":\"Ваш заказ собран\",\"cmd_id\":\"4815162\"}")).GetAwaiter().GetResult();
            // The tabs are left and re-entered so the profile is rebuilt and shows the unread
            // count.
            app.Touch("tap home_tabbar_item", "tap profile_tabbar_item");
            Assert.Contains("noticeFlagText TextView \"1\" Visible", app.WaitForText("noticeFlagText TextView \"1\""));

            app.Touch("tap feedbackChatView");
            Assert.Contains("message_text TextView \"Ваш заказ собран\"", app.WaitForText("Ваш заказ собран"));
            app.Touch("back", "tap home_tabbar_item", "tap profile_tabbar_item");
            // WaitFor reads the screen repeatedly until the chat entry is shown without the flag.
            // DoesNotContain then fails if that never happened within the wait.
            Assert.DoesNotContain("noticeFlagText", app.WaitFor(() => app.Touch("screen"), s => s.Contains("feedbackChatView") && !s.Contains("noticeFlagText")));
        }

        [Fact]
        public void AFeedbackFormShowsItsEmptyRequiredFieldReachesTheBackendFilledAndTheCallDials()
        {
            using var app = new StartedApp();
            app.SignInPastTheTour();
            app.Touch("tap cashback_tabbar_item", "tap navigationContacts",
                "tap categoryInput", "tap \"Работа приложения\"");
            // The topic is chosen only once the field shows the chosen category.
            app.WaitForText("categoryInput TextInputEditText \"Работа приложения\"");
            app.Touch("tap topicInput", "tap \"Ошибка в приложении\"", "tap feedbackFieldCheck", "tap Отправить");
            // With the box ticked but its field empty, sending shows the required-field error, and
            // nothing reaches the backend.
            Assert.Contains("(error \"Поле обязательное\")", app.WaitForText("Поле обязательное"));
            Assert.Equal("[]", Received(app, "/_test/feedback"));

            app.Touch("type feedbackFieldInput 3 Не открывается корзина", "tap \"Перезвонить мне\"", "tap Отправить");
            // The first feedback the backend receives gets case number CAS-000001.
            Assert.Contains("Мы получили ваше обращение CAS-000001", app.WaitForText("CAS-000001"));
            Assert.Contains("\"Text\":\"Не открывается корзина\"", Received(app, "/_test/feedback"));
            // The backend records the "Перезвонить мне" choice as CallBack true.
            Assert.Contains("\"CallBack\":true", Received(app, "/_test/feedback"));

            var console = Console.Out;
            var dialled = new StringWriter();
            // The dial intent is printed to the console, so output is redirected for the tap. The
            // finally block puts the writer back even if a touch throws.
            Console.SetOut(dialled);
            try
            {
                app.Touch("tap profile_tabbar_item", "tap feedbackCallView");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("act=android.intent.action.DIAL dat=tel:88000000000", dialled.ToString());
        }

        /// <summary>What the backend's test control shows it has received.</summary>
        private static string Received(StartedApp app, string path)
        {
            // The trailing slash is trimmed so the path joins cleanly. The call blocks until the
            // body is read.
            using var client = new HttpClient();
            return client.GetStringAsync(BackendHost.Addresses(app.Backend).First().TrimEnd('/') + path).GetAwaiter().GetResult();
        }
    }
}
