/*
 * Passes replies to the VPet client, but only those whose ExtendType is "0" and only while a link
 * is up. Init starts the connect loop on a background thread, so IsConnect turns true once the pet
 * accepts.
 */
using iGCExtendsModels;
using System.Threading;

namespace VPetAPI
{
    public class VPetControlCenter : IControlCenter
    {
        private VPet vPet;
        Thread thread;

        public bool IsRunThread;

        public VPetControlCenter()
        {
            vPet = new VPet();
        }

        public void Communicate(Reply Reply)
        {
            if (Reply != null)
            {
                if (vPet.IsConnect&&Reply.ExtendType == "0")//判断是否发送给VPet
                {
                    iGCExtendsModels.VPet.Response response = (iGCExtendsModels.VPet.Response)Reply.Parameter;
                    // A failed send means the pet has gone, so the link is made again.
                    if (vPet.Send(response) == VPet.ResponseType.Error)
                    {
                        Init();
                    }
                }
            }
        }

        public bool IsConnect()
        {
           return vPet.IsConnect;
        }

        public void Init()
        {
            if (thread != null)
            {
                Close();
            }
            // Listen can block for a long time, so it runs here instead of on the caller's thread.
            thread = new Thread(()=>vPet.Listen());
            thread.Start();
            IsRunThread = true;
        }
        public void Close()
        {
           IsRunThread = false;
        }
    }
}
