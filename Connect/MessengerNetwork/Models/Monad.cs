/*
 * A generic class holding one private value, with no members that read or set it.
 */
namespace Connect.MessengerNetwork.Models {
  class Monad<T> {
    T value;
  }
}
