/*
 * Declares the members an object implements to write its state to a PacketWriter and read it from
 * a PacketReader.
 */
using Microsoft.Xna.Framework.Net;

namespace AskMyAvatar {


    public interface IOnlineSyncTarget {

        bool startSynchronization();
        void endSynchronization();

        void prepareForSending(); 

        bool writeTransferRecord(PacketWriter writer);
        bool readTransferRecord(PacketReader reader);
    }

}
