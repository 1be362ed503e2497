using System;
using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// A bonus link is an absolute http or https URL; anything else, such as a promo code, is not.
    /// </summary>
    public class BonusLinkValidator : AbstractValidator<string>
    {
        public BonusLinkValidator()
        {
            RuleFor(value => value).Must(value =>
                Uri.TryCreate(value, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps));
        }
    }
}
