/*
 * Lets callers read API messages from any response type, such as SuccessModel.
 */
using System.Collections.Generic;

namespace Mobile.Core.Models.Api
{
    public interface IHaveMessages
    {
        IEnumerable<MessageModel> Messages { get; }
    }
}
