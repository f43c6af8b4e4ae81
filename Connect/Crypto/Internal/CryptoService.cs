/*
 * Exposes the crypto operations to the app as observables. Message encryption gets its per-peer
 * AES key from CryptoSystem, while signing and verification read RSA keys from RSAKeyRepository.
 * Each result is produced only when its key lookup emits. Hashing needs no key, so it runs
 * synchronously.
 */
using System;
using Connect.Shared.ProtoMessages.Chat;
using UniRx;
using Zenject;

namespace Connect.Crypto.Internal
{
	internal class CryptoService : ICryptoService
	{
		[Inject]
		private CryptoSystem			CryptoSystem;

		[Inject]
		private RSAKeyRepository		RSAKeyRepository;

		public IObservable<byte[]>		GetDevicePublicKey() =>
			RSAKeyRepository.GetLocalKeys().Select(x => x.DevicePublicKey);

		public IObservable<byte[]>		GetAccountPublicKey() =>
			RSAKeyRepository.GetLocalKeys().Select(x => x.AccountPublicKey);

		/// <summary>
		/// The AES key may be created and sent to the receiver during this call, so the encrypted
		/// payload emits only after that finishes.
		/// </summary>
		public IObservable<ChatMessagePayloadEncrypted>	EncryptMessageForUser(byte[] message, Guid receiverID) =>
			CryptoSystem.GetKeyForEncryption(receiverID).Select(aesKey => Crypto.EncryptSymmetric(message, aesKey));

		public IObservable<byte[]>		DecryptMessageFromUser(ChatMessagePayloadEncrypted message, Guid senderID) =>
			CryptoSystem.GetKeyForDecryption(senderID).Select(aesKey => Crypto.DecryptSymmetric(message, aesKey));

		/// <summary>
		/// Signs with the local account private key; Verify looks up the signer's public key by
		/// user ID.
		/// </summary>
		public IObservable<byte[]>		Sign(byte[] message) =>
			RSAKeyRepository.GetLocalKeys().Select(x => x.AccountPrivateKey).Select(key => Crypto.Sign(message, key));

		public IObservable<bool>		Verify(byte[] message, byte[] signature, Guid signerID) =>
			RSAKeyRepository.GetPublicKeyForUser(signerID).Select(key => Crypto.Verify(message, signature, key));

		public byte[]					Hash(byte[] message, byte[] salt)
		{
			return Crypto.Hash(message, salt);
		}

		public bool						VerifyHash(byte[] hash, byte[] message, byte[] salt)
		{
			return Crypto.VerifyHash(hash, message, salt);
		}
	}
}
