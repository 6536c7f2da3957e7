/*
 * Carries the user's registered products (SN records) to the collection page, which unlocks the
 * achievements they stand for; IsActivate when they were just registered.
 */
using System.Collections.Generic;
using torveNex.Web.nordeTiaServer.Dtos;

namespace torveNex.App.EventMessages
{
    public class ProductToCollectionEventMessage
    {
        public List<UserDeviceCollectDto> UserDeviceCollectDtos { get; set; }

        public bool IsActivate { get; set; }
    }
}
