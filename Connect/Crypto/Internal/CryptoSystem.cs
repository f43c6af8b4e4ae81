/*
 * Manages the per-peer AES keys used for chat. An outgoing key is created on first use,
 * RSA-encrypted with the receiver's public key, sent as an AESKey message to the receiver's mirror
 * actor, and only then stored. An incoming AESKey is decrypted with the local account private key
 * and stored as the decryption key for its sender. Concurrent requests for a key still being
 * created share one ReplaySubject, tracked in KeysBeingCreated, so each receiver is sent one key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Actors;
using Connect.Persistence.Contexts;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using Connect.Shared.ProtoMessages.Crypto;
using Connect.User.Service;
using Connect.Utilities.ExtensionMethods.Reactive;
using Google.Protobuf;
using UniRx;
using Zenject;
using static Connect.Shared.ProtoMessages.Extensions;
using static Connect.Utilities.ExtensionMethods.Reactive.ExtensionMethods;

namespace Connect.Crypto.Internal
{
	internal class CryptoSystem : IAutoSpawnActor
	{
		[Inject]
		private IUserService		UserService;

		[Inject]
		private RSAKeyRepository	RSAKeyRepository;

		void					ForTestingDeleteAllKeys()
		{
			Database.Alter((ClientContext db) =>
				{
					db.RemoveRange(db.AESEncryptionKeys);
					db.RemoveRange(db.AESDecryptionKeys);
				});
		}

		public IObservable<byte[]>	GetKeyForEncryption(Guid receiverID)
		{
			// Or supplies CreateEncryptionKey for a receiver with no stored key; SingleOrDefault
			// throws if more than one row matches the receiver.
			return Database.Read(db => db.AESEncryptionKeys.SingleOrDefault(key => key.ReceiverID == receiverID))
				.Or(() => CreateEncryptionKey(receiverID))
				.Select(aes => aes.Key);
		}

		public IObservable<byte[]>	GetKeyForDecryption(Guid senderID)
		{
			// Single throws when no key has yet arrived from this sender, so the read fails if a
			// message is decrypted before the sender's AESKey has been handled.
			return Database.Read(db => db.AESDecryptionKeys.Single(key => key.SenderID == senderID).Key);
		}

		public string				ActorName => "CryptoSystem";

		public void					SetupContext(IActorContext ctx)
		{
			// AESKey messages sent by peers arrive here and are stored by SaveKey.
			ctx.Handle<AESKey>(SaveKey);
		}

		private IObservable<AESEncryptionKey>	CreateEncryptionKey(Guid receiverID)
		{
			ReplaySubject<AESEncryptionKey> created;
			// Returning the in-flight subject lets a second message to the same receiver wait for
			// the same key instead of generating and sending another.
			if (KeysBeingCreated.TryGetValue(receiverID, out created)) return created;
			// A ReplaySubject also hands the finished key to callers that subscribe after it has
			// been emitted.
			KeysBeingCreated[receiverID] = created = new ReplaySubject<AESEncryptionKey>();

			var entity = new AESEncryptionKey {
				ReceiverID	= receiverID,
				Key			= Internal.Crypto.CreateAESKey()
			};

			// kept for the next messages only once the receiver has been sent it, so none of them leaves before the key that opens it;
			// the messages written until it is stored share it
			UploadEncryptionKey(entity).Then(_ => Database.Write(db => db.Add(entity))).Select(_ => entity)
				.DoOnTerminate(() => KeysBeingCreated.Remove(receiverID)).Subscribe(created);
			return created;
		}

		/// <summary>
		/// An entry is removed when its creation chain completes or fails, so a failed upload lets
		/// the next call start over.
		/// </summary>
		private readonly Dictionary<Guid, ReplaySubject<AESEncryptionKey>>	KeysBeingCreated = new Dictionary<Guid, ReplaySubject<AESEncryptionKey>>();

		private IObservable<Unit>	UploadEncryptionKey(AESEncryptionKey entity)
		{
			// Do sends the key as a side effect once the receiver's public key arrives, and
			// SelectUnit drops that value so the caller can chain the database write with Then.
			return RSAKeyRepository.GetPublicKeyForUser(entity.ReceiverID).Do(theirPublicKey =>
				this.Mirror(entity.ReceiverID).Tell(new AESKey {
					SenderUserId	= UserService.LocalUserID.ToUUID(),
					EncryptedKey	= ByteString.CopyFrom(Internal.Crypto.EncryptAsymmetric(entity.Key, theirPublicKey))
				})).SelectUnit();
		}

		private void				SaveKey(AESKey receivedKey)
		{
			RSAKeyRepository.GetLocalKeys()
				.Select(keys => keys.AccountPrivateKey)
				.Select(myPrivateKey => {
				// Decrypted with the local account private key, so the sender must have encrypted
				// it with the matching public key.
				var symmetricKey = Internal.Crypto.DecryptAsymmetric(receivedKey.EncryptedKey.ToByteArray(), myPrivateKey);
				return new AESDecryptionKey {
					SenderID	= receivedKey.SenderUserId.ToGuid(),
					Key			= symmetricKey
				};
				}).Subscribe(Database.Save);
		}
	}
}
