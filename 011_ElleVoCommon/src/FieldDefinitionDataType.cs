using System;

namespace ElleVo.Common {
   public class FieldDefinitionDataType {
      // Web Services may map the Tycho Type and Field Value Type to a different set of Field Names and Types.
      // This class contains the full mapping between the two sets of Field Names and Types.
      public string Name { get; set; }	// Web Service Name
      public FieldType FieldType { get; set; }	// Tycho Field Type

      public static bool operator ==( FieldDefinitionDataType a, FieldDefinitionDataType b ) {
         if ( Object.ReferenceEquals( a, b ) ) {
            return true;
         }
         // Casting to object keeps the null check from calling this operator again.
         if ( (object)a == null || (object)b == null ) {
            return false;
         }
         return ( a.FieldType == b.FieldType
            && a.Name == b.Name );
      }

      public static bool operator !=( FieldDefinitionDataType a, FieldDefinitionDataType b ) {
         return !( a == b );
      }

      public override bool Equals( object obj ) {
         // Null or a different type yields false.
         var p = obj as FieldDefinitionDataType;
         if ( (object)p == null ) {
            return false;
         }

         // Return true if the fields match:
         return p == this;
      }

      public bool Equals( FieldDefinitionDataType other ) {
         return other == this;
      }

      /// <summary>
      /// Combines the same two fields that == compares, so equal instances hash alike.
      /// </summary>
      public override int GetHashCode() {
         {
            return Name.GetHashCode() ^ FieldType.GetHashCode();
         }
      }
   }
}
