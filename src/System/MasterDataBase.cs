/*
 * Base for one row of master data. Load takes a dictionary from header name to cell text and
 * writes each cell into the derived type's public property of the same name through reflection.
 * SetField converts the text to that property's type before setting it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Game.System.Utility;

 namespace Game.System
 {
         /// <summary>
         /// マスターデータ テーブルの基底クラス
         /// </summary>
         public class MasterDataBase
         {
                 /// <summary>
                 /// パラメータを適用する
                 /// </summary>
                 /// <param name="param"></param>
                 public void Load(Dictionary<string, string> param )
                 {
                         // Cells are applied in dictionary key order. Each key has to match a
                         // public property name of the derived type exactly, case included,
                         // because GetProperty is called without IgnoreCase.
                         foreach (var key in param.Keys) {
                                 SetField(key, param[key]);
                         }
                 }
         
                 /// <summary>
                 /// パラメータを適用する set_プロパティ
                 /// </summary>
                 /// <param name="key"></param>
                 /// <param name="value"></param>
                 private void SetField( string key, string value )
                 {
                         // key名のプロパティを取得
                         PropertyInfo propertyInfo = GetType().GetProperty( key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static );
                         // Decimals are parsed with the invariant culture (a period as separator)
                         // whatever the device's locale, and an empty cell throws FormatException.
                         // Properties of any type not listed are left unchanged.
                         if (propertyInfo.PropertyType == typeof(int)) {
                                 // Integers are parsed with the current culture; for example, "42"
                                 // sets 42, and the default style allows spaces before and after
                                 // the number.
                                 propertyInfo.SetValue( this, int.Parse( value ), null );
                         } else if (propertyInfo.PropertyType == typeof(double)) {
                                 propertyInfo.SetValue( this, double.Parse( value, CultureInfo.InvariantCulture ), null ); 
                         } else if (propertyInfo.PropertyType == typeof(float)) {
                                 propertyInfo.SetValue( this, float.Parse( value, CultureInfo.InvariantCulture ), null );
                         } else if (propertyInfo.PropertyType == typeof(string)) {
                                 propertyInfo.SetValue( this, value, null );
                         }else if (propertyInfo.PropertyType == typeof(global::System.Numerics.BigInteger)) {
                                 // The cell goes through ConvertExponentNotationToDecimal first,
                                 // and only the converted text reaches BigInteger.Parse, whose
                                 // default style accepts just an optional sign and digits.
                                 string changeValue = BigIntegerExtensions.ConvertExponentNotationToDecimal(value);
                                 propertyInfo.SetValue( this, global::System.Numerics.BigInteger.Parse(changeValue), null );
                         } else if( propertyInfo.PropertyType.BaseType == typeof(global::System.Enum) ){
                                 propertyInfo.SetValue( this, int.Parse( value ), null );
                         }
                 }
         }  
 }
