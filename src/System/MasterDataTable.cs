/*
 * Builds a list of T from a CSV text asset in Resources. LoadCSV splits the text into lines and
 * takes the first line as column names. ParseLine pairs each later line's cells with those names,
 * and MasterDataBase.Load fills a new T from them. Get returns the list built by the most recent
 * LoadCSV.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.System
{
        /// <summary>
        /// マスターデータ テーブル
        /// </summary>
        public class MasterDataTable<T> where T : MasterDataBase, new()
        {
                /// <summary>
                /// データリスト
                /// </summary>
                protected List<T> masterDataList;

                /// <summary>
                /// CSVを読み込んでマスターデータを生成
                /// </summary>
                /// <param name="filePath"></param>
                public void LoadCSV( string filePath )
                {
                        // Each call replaces the list, so rows from an earlier file are dropped.
                        // Before the first call, Get returns null.
                        masterDataList = new List<T>();

                        var textAsset = Resources.Load( filePath, typeof(TextAsset) );
                        string csv = ((TextAsset)textAsset).text;

                        // CSV全体の前後、行末の空白文字や改行文字（windowsのみ）を取り除いてから
                        // 改行コード（Mac, Linuxの場合は考慮していない）を追加して、
                        // 1行ごとに分割する
                        csv = csv.Trim().Replace( "\r", string.Empty ) + "\n";
                        // Example: "id,name\r\n1,a\r\n" trims to "id,name\r\n1,a", loses the \r,
                        // gains a final \n, and splits into "id,name", "1,a" and "".
                        var rows = csv.Split( '\n' ).ToList();

                        // ヘッダ項目行を取得
                        var headerElements = rows[0].Split( ',' );
                        // The header line is removed before the loop so it is not parsed as data.
                        // Its cells are not trimmed and become the property names for every row.
                        rows.RemoveAt( 0 );
                        foreach (string row in rows) {
                                ParseLine( row, headerElements );
                        }
                }

                public List<T> Get()
                {
                        return masterDataList;
                }

                /// <summary>
                /// CSVの1行分の情報でマスターデータを生成する
                /// </summary>
                /// <param name="line"></param>
                /// <param name="headerElements"></param>
                private void ParseLine( string line, string[] headerElements )
                {
                        // Empty strings come from the final newline that LoadCSV appends and from
                        // blank lines inside the file.
                        if (string.IsNullOrEmpty( line )) {
                                return;
                        }
                        // データの各項目
                        var dataElements = line.Split( ',' );
                        if (dataElements.Length == 0) {
                                return;
                        }
                        // Cells are split on every comma with no quoting, so a value containing a
                        // comma yields more cells than the header. Such rows are logged and
                        // skipped.
                        if (dataElements.Length != headerElements.Length) {
                                UnityEngine.Debug.LogError( string.Format( "master data can't load: {0}", line ) );
                                return;
                        }
                        var param = new Dictionary<string, string>();
                        int i;
                        for (i = 0; i < dataElements.Length; i++) {
                                // Dictionary.Add throws ArgumentException when two header cells
                                // share the same name.
                                param.Add( headerElements[ i ], dataElements[ i ] );
                        }
                        var masterData = new T();
                        masterData.Load( param );
                        masterDataList.Add( masterData );
                }
        }
}
