/*
 * Holds an optional value. Map applies the function only when a value is present and otherwise
 * gives an empty Option holding default(TR).
 */
using System;

namespace Connect.MessengerNetwork.Models {
  struct Option <T> {
    bool hasValue;
    T value;

    Option (bool hasValue, T value) {
      this.hasValue = hasValue;
      this.value = value;
    }

    private Option<TR> Map<TR>(Func<T, TR> f){
      if (hasValue) {
        return new Option<TR>(true, f(value));
      }
      else {
        return new Option<TR>(false, default(TR));
      }
    }

    void MapExample () {
      var opt = new Option<int>(true, 123);
      // Starting from a present 123, Map gives a present Option holding 246.
      var doubled = opt.Map(i => i*2);
    }
  }
}
