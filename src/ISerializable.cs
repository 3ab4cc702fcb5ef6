/*
 * Binary save contract; Deserialize must read fields in the order Serialize wrote them.
 */
using System.IO;


public interface ISerializable
{
    void Serialize      ( BinaryWriter writer );
    void Deserialize    ( BinaryReader reader );
}
