/*
 * Keeps the RSA keys for chat crypto: a locally generated account pair and device pair, and a
 * database cache of other users' public keys. When the object is injected, the local keys are read
 * from the database, or generated and saved if missing, and then replayed to every caller of
 * GetLocalKeys. A user's public key is read from the cache, and Or falls back to a request to the
 * server's CryptoSystem. Each server reply overwrites the cached key and version. After login,
 * Initialize sends every cached user and version back to the server to refresh them.
 */
using Connect.Common.Interfaces;
using Connect.Persistence.Entities;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Crypto;
using Connect.ThreadSupport;
using Connect.Utilities.ExtensionMethods.Reactive;
using Google.Protobuf;
using System;
using System.Linq;
using System.Security.Cryptography;
using UniRx;
using Connect.Persistence.Types;
using static Connect.Shared.ProtoMessages.Extensions;
using Connect.Actors;

namespace Connect.Crypto.Internal
{
    class RSAKeyRepository : IInitializePostLogin
    {
        /// <summary>
        /// Requests public keys from the server and stores them.
        /// </summary>
        /// <param name="request">Request with multiple users, using Version: -1 Meaning, newest version.</param>
        /// <returns>A list of Public Key Entities (Including the version)</returns>
        private IObservable<RSAPublicKey[]> HandleRestoreRequest(RSAPublicKeyRestoreRequest request)
        {
            return PID
                .Server("CryptoSystem")
                .Request<RSAPublicKeyRestoreResponse>(request) // Request and wait for response from server.
                .Then((response) =>
                {
                    return Database.Write(
                        (db) => response.Users
                            .Select((key) =>
                            {
                                var userID = key.UserId.ToGuid();
                                // Rows are looked up by user ID, and the factory builds a new row
                                // carrying only that ID.
                                var publicKey = db.RSAPublicKeys.FindOrAdd(userID, () => new RSAPublicKey() { UserID = userID });
                                publicKey.PublicKey = key.Key.ToByteArray();
                                publicKey.Version = key.Version;
                                // Stored AES keys with this user as receiver are removed whenever
                                // this user's public key is rewritten, even when the version is
                                // unchanged.
                                db.RemoveRange(db.AESEncryptionKeys.Where(aes => aes.ReceiverID == userID));
                                return publicKey;
                            })
                            .ToArray()
                        );
                });
        }

        private IObservable<RSALocalKeys> CreateLocalKeys()
        {
            // Both 2048-bit key pairs are generated on the background worker rather than the
            // calling thread, and Do saves the result to the database as it passes through.
            return BackgroundWorkerThread
                .Enqueue(() =>
                {
                    var keys = new RSALocalKeys();

                    using (var accountRsa = new RSACryptoServiceProvider(2048))
                    {
                        keys.AccountPublicKey = accountRsa.ExportParameters(false).ToBytes();
                        // Exporting with true includes the private parameters, so each private
                        // blob also carries the public modulus and exponent.
                        keys.AccountPrivateKey = accountRsa.ExportParameters(true).ToBytes();
                    }

                    using (var deviceRsa = new RSACryptoServiceProvider(2048))
                    {
                        keys.DevicePublicKey = deviceRsa.ExportParameters(false).ToBytes();
                        keys.DevicePrivateKey = deviceRsa.ExportParameters(true).ToBytes();
                    }

                    return keys;
                })
                .Do(Database.Save);
        }

        public IObservable<byte[]> GetPublicKeyForUser(Guid userID)
        {
            return Database.Read((db) => db.RSAPublicKeys.SingleOrDefault(x => x.UserID == userID))
                .Or(() => DownloadPublicKeyFromUser(userID))
                .Select(x => x.PublicKey);
        }

        private IObservable<RSAPublicKey> DownloadPublicKeyFromUser(Guid userID)
        {
            return HandleRestoreRequest(new RSAPublicKeyRestoreRequest()
            {
                Users = {
                    new RSAPublicKeyRestoreRequest.Types.User()
                    {
                        UserId = userID.ToUUID(),
                        Version = -1
                    }
                }
            })
            .Select((keys) => keys.Single());
        }

        public IObservable<RSALocalKeys> GetLocalKeys() => _localKeys;

        [Zenject.Inject]
        private void LoadOrCreateLocalKeys()
        {
            // Subscribing the subject forwards the loaded or newly created keys, or any error, to
            // _localKeys.
            Database
                .Read((db) => db.RSALocalKeys.SingleOrDefault())
                .Then((keys) => keys != null ? Observable.Return(keys) : CreateLocalKeys())
                .Subscribe(_localKeys);
        }

        public void Initialize()
        {
            Database
                .Read((db) => db.RSAPublicKeys.Select(x => new RSAPublicKeyRestoreRequest.Types.User()
                {
                    UserId = x.UserID.ToUUID(),
                    Version = x.Version
                }).ToList())
                .Select((users) =>
                {
                    var request = new RSAPublicKeyRestoreRequest();
                    // With an empty cache, this still sends a request that lists no users.
                    request.Users.Add(users);
                    return request;
                })
                .Then(HandleRestoreRequest)
                .Subscribe();
        }

        /// <summary>
        /// Holds only the latest keys, so early subscribers wait until loading finishes and later
        /// subscribers get the keys at once.
        /// </summary>
        private readonly ReplaySubject<RSALocalKeys> _localKeys = new ReplaySubject<RSALocalKeys>(1);
    }
}
