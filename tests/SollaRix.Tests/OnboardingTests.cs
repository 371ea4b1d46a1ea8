using ObsaVik.ViewModels;
using SollaRix.Pages;
using Xamarin.Forms;
using Xunit;

namespace SollaRix.Tests
{
    /// <summary>Sign-up as the page shows it.</summary>
    public class OnboardingTests
    {
        public OnboardingTests()
        {
            Ui.Start();
        }

        [Fact]
        public void SignUpStaysDisabledUntilTheFourFieldsPass()
        {
            var page = Ui.Open<SignupPage>(typeof(SignupViewModel));
            var vm = (SignupViewModel)page.BindingContext;
            var signUp = Ui.Find<Button>(page, b => b.StyleId == "SignupButton");
            vm.FirstName = "Ann";
            vm.LastName = "Lee";
            vm.EmailAddress = "ann@example.org";
            vm.Password = "12345";
            Assert.False(signUp.IsEnabled);

            vm.Password = "123456";
            Assert.True(signUp.IsEnabled);
        }
    }
}
