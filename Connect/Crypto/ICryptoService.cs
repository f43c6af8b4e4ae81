/*
 * Contract for asynchronous key lookup, per-user message encryption and decryption, and signing
 * and verification, with hashing as the only synchronous part.
 */
using Connect.Shared.ProtoMessages.Chat;
using System;
using UniRx;

namespace Connect.Crypto
{
    public interface ICryptoService
    {
        IObservable<byte[]> GetDevicePublicKey();
        IObservable<byte[]> GetAccountPublicKey();

        /// <summary>
        /// Encryption is addressed by the receiver's ID and decryption by the sender's, so each
        /// call needs the other party's Guid.
        /// </summary>
        IObservable<ChatMessagePayloadEncrypted> EncryptMessageForUser(byte[] message, Guid receiverID);
        IObservable<byte[]> DecryptMessageFromUser(ChatMessagePayloadEncrypted message, Guid senderID);

        IObservable<byte[]> Sign(byte[] message);
        IObservable<bool> Verify(byte[] message, byte[] signature, Guid signerID);
        byte[] Hash(byte[] message, byte[] salt = null);
        bool VerifyHash(byte[] hash, byte[] message, byte[] salt = null);
    }
}
