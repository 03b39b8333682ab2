/* The grammar of the language, as CAnalyzer reads it. Each alternative names in braces the
   CAnalyzer action method (and CGrammarHandler class) run when it is reduced; the action reads
   the right-hand side through m_arrTokensStack[m_iStackPos - N], where the last symbol is at
   m_iStackPos and a nonterminal's slot holds the token it started with (an empty rule's slot is
   the one above the symbol before it).
   grammar/gentables.py turns this file into src/SyntaxAnalyzer/CGrammarTables.cs (bison builds
   the LALR(1) automaton; shift is taken over reduce, and the earlier rule in a reduce/reduce
   conflict, which gentables reports). Terminals are the members of LexemEnum. The first rule
   is production 0: CAnalyzer.Process also runs its action when the input ends early.
   Left out: prefix assignments (stmtpref, stmtrefpref read no operator token, so nothing
   shows their form, and the code generator has no case for EASTAssignType.Prefix/RefPrefix)
   and mcode (the MEMBER helper of program1-3; alone it would repeat program1). */
%%

source      : module                                {finish}
            ;

module      : seps header seps globals procs
            ;

header      : PROGRAM                               {program0}
            | MEMBER                                {program1}
            | MEMBER LPAR RPAR                      {program2}
            | MEMBER LPAR STR RPAR                  {program3}
            ;

sep         : LINEBREAK
            | SEMICOLON
            ;
seps        : %empty
            | seps sep
            ;

/* ---- data sections ---- */

globals     : datas
            | datas bodycode routines
            ;

datas       : %empty
            | datas dataline
            ;
dataline    : sep
            | nsdecl sep                            {namespacedecl}
            | usingdecl sep                         {usingdecl}
            | datadecl sep                          {decl1}
            | LABEL sep                             {labldecl}
            | map sep
            | include sep
            | pragma
            | pragmaline
            | modblock END sep                      {moduledecl}
            ;

/* INCLUDE('file'[, 'section'])[, ONCE]: include0/include1 take the names, include opens the
   file. SECTION('name') starts a section of an included file. OMIT/COMPILE('terminator'[,
   condition]) hand the skipping to the preprocessor. */
/* USING name / USING('name') / USING alias = name: a namespace the names are looked up in. */
usingdecl   : USING nsid                            {using0}
            | USING LPAR STR RPAR                   {using_}
            | USING LPAR nsid RPAR                  {using1}
            | USING ID EQ nsid                      {using2}
            | USING LPAR ID EQ nsid RPAR            {using3}
            ;
nsid        : ID
            | nsid DOT ID                           {nsid2}
            ;
/* NAMESPACE name / NAMESPACE(name) / NAMESPACE('name'): the namespace of what follows. */
nsdecl      : NAMESPACE nsid                        {namespacedir0}
            | NAMESPACE LPAR nsid RPAR              {namespacedir1}
            | NAMESPACE LPAR STR RPAR               {namespacedir_}
            | nsdecl COMMA attrname arglist         {namespacedir2}
            ;

include     : inchd                                 {include}
            | INCLUDE STR                           {includestr}
            | SECTION LPAR STR RPAR                 {section}
            | omitcompile
            ;
inchd       : INCLUDE LPAR STR RPAR                 {include0}
            | INCLUDE LPAR STR COMMA STR RPAR       {include1}
            | inchd COMMA incattr
            ;
omitcompile : omitkw LPAR STR RPAR                  {omitcompile1}
            | omitkw LPAR STR COMMA expr RPAR       {omitcompile2}
            ;
omitkw      : OMIT                                  {omitcompile0}
            | COMPILE                               {omitcompile0}
            ;
incattr     : ID                                    {incattr}
            | ONCE                                  {incattr}
            ;

datadecl    : simpdecl                              {simpdecl0}
            | classdecl
            | filedecl
            | windecl
            | rptdecl
            | enumdecl
            | itemizedecl
            | viewdecl
            ;

/* VIEW(file): view0 opens it, view1 takes the file, PROJECT(fields) (project0, project1) and
   JOIN(...) blocks (join0, join1, joinend) follow, viewdecl at END closes it. */
viewdecl    : viewfull sep viewitems END            {viewdecl}
            | viewattrd sep viewitems END           {viewdecl}
            ;
viewattrd   : viewfull COMMA dataattrs              {view2}
            ;
viewfull    : viewhd arglist                        {view1}
            ;
viewhd      : LABEL VIEW                            {view0}
            ;
viewitems   : seps
            | viewitems viewitem sep seps
            ;
viewitem    : projkw arglist                        {project1}
            | joinfull sep viewitems END            {joinend}
            | joinfull COMMA dataattrs sep viewitems END   {joinend}
            ;
projkw      : ID                                    {project0}
            | PROJECT                               {project0}
            ;
joinfull    : joinhd arglist                        {join1}
            ;
joinhd      : label JOIN                            {join0}
            ;

/* ENUM: enum0 opens it, items are "label ITEM[(value)]", enumdecl at END closes it.
   ITEMIZE[(start)][,PRE(prefix)]: items are "label EQUATE[(value)]", each made an equate by
   itemline; itemizedecl closes it. */
enumdecl    : enumtop sep enumitems END             {enumdecl}
            | enumtop COMMA dataattrs sep enumitems END   {enumdecl}
            ;
enumhd      : LABEL ENUM                            {enum0}
            ;
enumitems   : seps
            | enumitems itemdecl sep seps
            ;
enumitem    : itemid                                {itemvalue0}
            | itemid LPAR expr RPAR                 {itemvalue1}
            ;
itemid      : LABEL ITEM                            {itemid1}
            | ID                                    {itemid0}
            ;
itemizedecl : itemizehd itemizeattrs sep itemlines END   {itemizedecl}
            ;
itemizehd   : label ITEMIZE arglist                 {itemizehead}
            ;
itemizeattrs: %empty
            | itemizeattrs COMMA PRE arglist        {itemizeattr}
            ;
itemlines   : seps
            | itemlines itemline sep seps
            ;
itemline    : LABEL EQUATE arglist                  {itemline}
            ;

/* WINDOW / APPLICATION: apphead (winhead) opens it with its arguments, dataattr1 gives it
   its attributes; controls are made by winitem0 at their type, winitem1 after their
   arguments and dataattr2 per attribute; GROUP, OPTION, SHEET, TAB, MENUBAR, MENU and
   TOOLBAR are containers (wcid at the word, wincntrl0 after their arguments ... groupend);
   appdecl at END closes the window. The word of a control or container is the symbol before
   its arguments, so an empty argument list (arglist0) reads it and not the empty label. */
windecl     : winhd winattrs sep winitems END       {appdecl}
            ;
winhd       : LABEL WINDOW arglist                  {apphead}
            | LABEL APPLICATION arglist             {winhead}
            ;
winattrs    : %empty
            | winattrs COMMA attrname arglist       {dataattr1}
            ;
attrname    : ID
            | attrword
            ;
winitems    : seps
            | winitems winitem sep seps
            ;
winitem     : ctlitem ctlattrs
            | cntfull winattrs sep winitems END     {groupend}
            ;
ctlitem     : label ctlhd arglist                   {winitem1}
            ;
ctlhd       : ID                                    {winitem0}
            ;
ctlattrs    : %empty
            | ctlattrs COMMA attrname arglist       {dataattr2}
            ;
cntfull     : label cntkw arglist                   {wincntrl0}
            ;
cntkw       : GROUP                                 {wcid}
            | OPTION                                {wcid}
            | SHEET                                 {wcid}
            | TAB                                   {wcid}
            | MENUBAR                               {wcid}
            | MENU                                  {wcid}
            | TOOLBAR                               {wcid}
            ;

/* REPORT: rpthead opens it (report0 at the word), bands (bandid0 ... groupend) hold the controls (rptitem0,
   rptitem1, dataattr2), rptdecl at END closes it. */
rptdecl     : rpthd winattrs sep bands END          {rptdecl}
            ;
rpthd       : LABEL rptkw arglist                   {rpthead}
            ;
bands       : seps
            | bands band sep seps
            ;
band        : bandhd winattrs sep rptitems END      {groupend}
            ;
bandhd      : label bandword arglist                {bandhead}
            ;
bandword    : HEADER                                {bandid0}
            | DETAIL                                {bandid0}
            | FOOTER                                {bandid0}
            | FORM                                  {bandid0}
            | BREAK                                 {bandid0}
            ;
rptitems    : seps
            | rptitems rptitem sep seps
            ;
rptitem     : rptctlitem ctlattrs
            | band
            | rptcnt winattrs sep rptitems END      {groupend}
            ;
rptctlitem  : label rptctl arglist                  {rptitem1}
            ;
rptctl      : ID                                    {rptitem0}
            ;

/* FILE: file0 opens it, keys (keyid0 at the KEY word, key0 after its components, key1 after
   its attributes) and the RECORD (record1) follow; filedecl at the END of the file closes the
   record and the file. */
filedecl    : filehd fileitems recordhd members END seps END          {filedecl}
            | filehd fileitems END                  {file1}
            | filehd COMMA dataattrs fileitems recordhd members END seps END   {filedecl}
            ;
filehd      : LABEL FILE                            {file0}
            ;
fileitems   : seps
            | fileitems keyline sep seps
            ;
keyline     : keypart                               {key1}
            | keypart COMMA dataattrs               {key1}
            ;
keypart     : LABEL keyhd arglist                   {key0}
            ;
keyhd       : KEY                                   {keyid0}
            | INDEX                                 {keyid0}
            | BLOB                                  {keyid0}
            | MEMO                                  {keyid0}
            ;
recordhd    : recordkw
            | recordkw COMMA dataattrs
            ;
recordkw    : label RECORD                          {record1}
            ;

/* CLASS, QUEUE, GROUP, INTERFACE: class0 opens the structure as a statement, the members
   follow, datadecl2 at END moves them into it. */
classdecl   : classhd members END                   {datadecl2}
            | classhd members END COMMA dataattrs   {datadecl2}
            ;
classhd     : classkw classgen basespec wheres
            | classkw classgen basespec wheres COMMA dataattrs
            | gclasskw basespec wheres
            | gclasskw basespec wheres COMMA dataattrs
            ;
classkw     : label clsword
            ;
clsword     : CLASS                                 {class0}
            | QUEUE                                 {class0}
            | GROUP                                 {class0}
            | INTERFACE                             {class0}
            ;
classgen    : %empty                                {genrctype0}
            ;
basespec    : %empty                                {basetype0}
            | LPAR RPAR                             {basetype1}
            | LPAR typename RPAR                    {basetype2}
            ;
dataattrs   : dataattr
            | dataattrs COMMA dataattr
            ;
members     : %empty
            | members member
            ;
member      : sep
            | include sep
            | pragma
            | pragmaline
            | datadecl sep
            | proto sep
            | propdecl sep
            | propdecl sep accessors END
            | eventhd COMMA typename sep            {eventdecl1}
            | indexdecl sep accessors END
            ;

/* [label] INDEXER(parameters), type: indexerdecl0 makes the indexer at the word, indexerdecl1
   gives it the type and the parameters; its GETTER / SETTER take the parameters too. */
indexdecl   : indexhd LPAR params RPAR COMMA partype   {indexerdecl1}
            ;
indexhd     : label INDEXER                         {indexerdecl0}
            ;

/* Name EVENT, delegate type: eventdecl0 makes the event at the word, eventdecl1 gives it the
   type on top of the elements. */
eventhd     : LABEL EVENT                           {eventdecl0}
            ;

/* Name PROPERTY, type: propertydecl0 makes the property at the word, propertydecl1 gives it the
   type; GETTER / SETTER (getter0, setter0) open the accessor procedures of the class, whose
   data and CODE follow; getter1 / setter1 close each, END closes the property. */
propdecl    : prophd COMMA partype                  {propertydecl1}
            ;
prophd      : LABEL PROPERTY                        {propertydecl0}
            ;
accessors   : accessor
            | accessors accessor
            ;
accessor    : getterkw datas codesec                {getter1}
            | setterkw datas codesec                {setter1}
            ;
getterkw    : GETTER                                {getter0}
            ;
setterkw    : SETTER                                {setter0}
            ;

simpdecl    : vardecl                               {constraint}
            | simpdecl COMMA dataattr
            ;
vardecl     : label vtype arglist                   {simpdecl1}
            | label CAT vtype                       {simpdecl3}
            | label vtype LBRA commas RBRA          {simpdecl2}
            | label CAT vtype LBRA commas RBRA      {simpdecl4}
            | vardecl LBRA commas RBRA              {dim1}
            ;

label       : %empty                                {label0}
            | LABEL                                 {label1}
            ;

vtype       : typename
            | EQUATE                                {genrctype0}
            ;

dataattr    : ID arglist                            {dataattr0}
            | attrword arglist                      {dataattr0}
            ;
attrword    : PUBLIC | PRIVATE | PROTECTED | INTERNAL | STATIC | THREAD | VIRTUAL | DERIVED | ABSTRACT
            | SEALED | PARTIAL | OVERRIDE | REPLACE | IMPLEMENTS | TYPE | PRE | DIM | OVER | NAME
            | EXTERNAL | DLL | LINK | C | PASCAL | RAW | PROC | DELEGATE | AUTO | AUTODISPOSE | BINARY
            | BINDABLE | COM | CREATE | DRIVER | DUP | DYNAMIC | ENCRYPT | FILTER | GETONLY | SETONLY
            | GLOBALCLASS | INNER | NETCLASS | NOCASE | OEM | OPT | ORDER | OWNER | PRIMARY | RECLAIM
            | USE | ONCE | INSTANCE | MODULE
            ;

arglist     : %empty                                {arglist0}
            | LPAR exprs RPAR                       {arglist1}
            ;

typename    : gtype                                 {typename1}
            | typename DOT gtype                    {typename2}
            ;
gtype       : ID                                    {genrctype0}
            | ID _LT_ gargs _GT_                    {genrcargs1}
            ;
/* generic arguments: ID<T1, T2> */
gargs       : garg
            | gargs COMMA garg
            ;
garg        : ID                                    {genrcargs0}
            | ID _LT_ gargs _GT_                    {genrcargs1}
            | garg DOT gtype                        {typename2}
            ;
/* array types: T[] and T[,] (commas counts the dimensions in the bracket's token); each further
   bracket of a jagged array adds an extent (genrctype2; dim0 for a parameter, dim1 for a
   variable, newarray1 for NEW T[n][]) */
arrtype     : typename LBRA commas RBRA             {genrctype1}
            | arrtype LBRA commas RBRA              {genrctype2}
            ;
commas      : %empty                                {commas0}
            | commas COMMA                          {commas1}
            ;

/* ---- MAP ---- */

map         : mapkw mapitems END                    {mapdecl}
            ;
mapkw       : MAP                                   {map0}
            ;
mapitems    : %empty
            | mapitems mapitem
            ;
mapitem     : sep
            | include sep
            | pragma
            | pragmaline
            | proto sep
            | module1 mapitems END sep              {map1}
            ;
module1     : MODULE LPAR STR RPAR                  {module1}
            ;

proto       : protohead params RPAR protoend
            | protohead2 protoend
            | procid LPAR params RPAR protoend
            ;
procid      : ID                                    {procdecl0}
            ;
protohead   : SLABEL PROCEDURE LPAR                 {procdecl1}
            | SLABEL FUNCTION LPAR                  {procdecl1}
            ;
protohead2  : SLABEL PROCEDURE noprofile            {procdecl1}
            | SLABEL FUNCTION noprofile             {procdecl1}
            ;
noprofile   : %empty
            ;
protoend    : protoparams
            | protoparams protoattrs
            ;
protoparams : fullproto                             {profile0}
            ;
fullproto   : %empty                                {fullproto1}
            ;
protoattrs  : COMMA protoattr
            | protoattrs COMMA protoattr
            ;
protoattr   : protoret
            | protoret LBRA commas RBRA             {proctype3}
            | MUL typename                          {proctype2}
            | attrword arglist                      {dataattr0}
            ;
protoret    : typename                              {proctype1}
            ;

/* ---- parameters ---- */

params      : %empty
            | paramlist
            ;
paramlist   : param
            | paramlist COMMA param
            ;
param       : partype                               {omittype0}
            | namedparam                            {omittype0}
            | _LT_ partype _GT_                     {omittype2}
            | _LT_ namedparam _GT_                  {omittype2}
            | namedparam EQ expr                    {omittype1}
            | partype EQ expr                       {omittype1}
            | PARAMS partype                        {params1}
            | PARAMS namedparam                     {params1}
            ;
namedparam  : partype ID                            {namedtype}
            ;
partype     : REF typename                          {vartype1}
            | OUT typename                          {vartype1}
            | CONST CAT typename                    {vartype3}
            | typename                              {vartype0}
            | arrtype                               {vartype0}
            | MUL typename                          {vartype2}
            | CAT typename                          {vartype1}
            | REF typename LBRA commas RBRA         {vartype4}
            | OUT typename LBRA commas RBRA         {vartype4}
            | REF CAT typename LBRA commas RBRA     {vartype5}
            | OUT CAT typename LBRA commas RBRA     {vartype5}
            | CAT typename LBRA commas RBRA         {vartype7}
            | partype LBRA commas RBRA              {dim0}
            ;

/* ---- procedures ---- */

procs       : %empty
            | procs procedure
            ;
procedure   : prochead datas bodycode routines
            ;
/* the CODE section of the program or a procedure; body1 moves its statements in before the
   ROUTINEs that follow are read, so each routine is attached to its procedure */
bodycode    : codesec                               {body1}
            ;
prochead    : SLABEL genopt PROCEDURE profile rettype          {procdef}
            | SLABEL genopt FUNCTION profile rettype           {procdef}
            | SLABEL genopt DOT ID genopt PROCEDURE profmeth rettype   {procdef}
            | SLABEL genopt DOT ID genopt DOT ID genopt PROCEDURE profmeth3 rettype   {procdef}
            ;
genopt      : %empty                                {genrctype0}
            | _LT_ gargs _GT_                       {genrcargs1}
            ;
profile     : procdefkw                             {profile0}
            | procdefkw LPAR RPAR                   {profile1}
            | procdefkw LPAR params RPAR            {profile2}
            ;
procdefkw   : %empty                                {procdef1}
            ;
profmeth    : procdefkw2                            {profile0}
            | procdefkw2 LPAR RPAR                  {profile1}
            | procdefkw2 LPAR params RPAR           {profile2}
            ;
procdefkw2  : %empty                                {procdef2}
            ;
/* Outer.Class.Method PROCEDURE: procdef3 reads the three names */
profmeth3   : procdefkw3                            {profile0}
            | procdefkw3 LPAR RPAR                  {profile1}
            | procdefkw3 LPAR params RPAR           {profile2}
            ;
procdefkw3  : %empty                                {procdef3}
            ;
rettype     : %empty
            | COMMA typename
            ;

codesec     : codehd stmts
            ;
codehd      : codekw                                {code1}
            ;
codekw      : CODE                                  {code0}
            ;

routines    : %empty
            | routines routine
            ;
routine     : routinehd stmts                       {body2}
            | routinehd stmts routdata codekw stmts {body2}
            ;
/* a routine's DATA section: code0 at DATA, routine2 moves the declarations into the routine */
routdata    : datakw datas                          {routine2}
            ;
datakw      : DATA                                  {code0}
            ;
routinehd   : RLABEL ROUTINE                        {routine1}
            ;

/* ---- statements ---- */

stmts       : %empty
            | stmts stmtline
            ;
stmtline    : sep
            | include sep
            | pragma
            | pragmaline
            | stmt sep
            | LABEL sep                             {stmtlabel}
            | LABEL stmt sep                        {lablstmt}
            ;

stmt        : name asgnop expr                      {stmtasgn}
            | name arglist                          {stmtcall}
            | name LBRA exprs RBRA LPAR exprs RPAR  {stmtcall1}
            | LPAR expr RPAR LPAR exprs RPAR        {stmtcall2}
            | retkw                                 {stmtreturn0}
            | retkw expr                            {stmtreturn1}
            | yieldkw expr                          {stmtyield2}
            | yieldkw BREAK                         {stmtyield1}
            | yieldkw retkw expr                    {stmtyield0}
            | lockhd sep stmts END                  {stmtlock}
            | BREAK                                 {stmtbreak}
            | CYCLE                                 {stmtcycle}
            | EXIT                                  {stmtexit}
            | DO ID                                 {stmtdo}
            | GOTO ID                               {stmtgoto}
            | BREAK ID                              {stmtbreak1}
            | CYCLE ID                              {stmtcycle1}
            | THROW                                 {stmtthrow0}
            | THROW expr                            {stmtthrow1}
            | exechd execstmts END                  {stmtexec}
            | exechd execstmts ELSE seps stmt seps END   {stmtexec2}
            | beginkw sep stmts END                 {stmtbegin}
            | trypart catches END                   {stmttry}
            | trypart catches finallypart END       {stmttry}
            | iftrue noelse END                     {stmtif1}
            | ifelse stmts END                      {stmtif1}
            | ifelsifs noelse END                   {stmtif2}
            | ifelse2 stmts END                     {stmtif2}
            | casehead ofs END                      {stmtcase}
            | casehead ofs ELSE stmts END           {stmtcase}
            | loophead stmts END                    {stmtloop}
            | loophead stmts UNTIL expr             {stmtloopuntil}
            | loophead stmts WHILE expr             {stmtloopwhile}
            | foreachhd stmts END                   {stmtforeach}
            ;

asgnop      : EQ | AEQ | DAS | PLUS EQ | MINUS EQ | MUL EQ | DIV EQ
            ;

retkw       : RETURN                                {return0}
            ;
yieldkw     : YIELD                                 {yield0}
            ;
lockhd      : lockkw LPAR expr RPAR                 {lockhd0}
            ;
lockkw      : LOCK                                  {lock0}
            ;
exechd      : EXECUTE expr sep                      {execute1}
            ;
execstmts   : %empty
            | execstmts sep
            | execstmts stmt sep                    {execute2}
            ;
beginkw     : BEGIN                                 {begin0}
            | CHECKED                               {begin0}
            | UNCHECKED                             {begin0}
            ;
trypart     : trykw stmts                           {try1}
            ;
trykw       : TRY                                   {try0}
            ;
catches     : %empty
            | catches catchkw stmts                 {catch3}
            | catches catchhd stmts                 {catch2}
            ;
catchhd     : catchkw LPAR param RPAR               {catch1}
            ;
finallypart : finallykw stmts                       {finally1}
            ;
catchkw     : CATCH                                 {catch0}
            ;
finallykw   : FINALLY                               {finally0}
            ;

ifkw        : IF                                    {if0}
            ;
ifcond      : expr                                  {if1}
            | expr THEN                             {if1}
            ;
iftrue      : ifkw ifcond stmts                     {ifstmt0}
            ;
noelse      : %empty
            ;
ifelse      : iftrue ELSE
            ;
elsifkw     : ELSIF                                 {elsif1}
            ;
elsifkw2    : ELSIF                                 {elsif2}
            ;
ifelsifs    : iftrue elsifpart
            | ifelsifs elsifpart2
            ;
elsifpart   : elsifkw ifcond stmts                  {ifstmt1}
            ;
elsifpart2  : elsifkw2 ifcond stmts                 {ifstmt2}
            ;
ifelse2     : ifelsifs ELSE
            ;

casehead    : casekw expr                           {case1}
            ;
casekw      : CASE                                  {case0}
            ;
ofs         : stmts
            | ofs ofclause stmts                    {case2}
            ;
ofclause    : OF expr                               {choice1}
            | OROF expr                             {choice1}
            | OF expr TO expr                       {choice2}
            | OROF expr TO expr                     {choice2}
            ;

loophead    : loopkw
            | loopkw expr TIMES                     {loophd2}
            | loopto
            | loopto BY expr                        {by1}
            | loopkw UNTIL expr                     {loophd4}
            | loopkw WHILE expr                     {loophd5}
            ;
loopto      : loopkw name EQ expr TO expr           {loophd3}
            ;
loopkw      : LOOP                                  {loop0}
            ;
/* FOREACH variable IN collection: foreach0 opens it, foreachhd takes both expressions */
foreachhd   : foreachkw name IN expr                {foreachhd}
            ;
foreachkw   : FOREACH                               {foreach0}
            ;

/* ---- expressions ---- */

exprs       : %empty                                {param0}
            | expr                                  {exprs1}
            | REF expr                              {param2}
            | OUT expr                              {param2}
            | exprs COMMA expr                      {exprs2}
            | exprs COMMA REF expr                  {param2}
            | exprs COMMA OUT expr                  {param2}
            | exprs COLON expr                      {exprs2}
            | exprs COMMA                           {param0}
            ;

expr        : expr orop andexpr                     {expror}
            | expr xorop andexpr                    {exprxor}
            | andexpr
            ;
orop        : OR                                    {por}
            ;
xorop       : XOR                                   {pxor}
            ;
andexpr     : andexpr andop notexpr                 {exprand}
            | notexpr
            ;
andop       : AND                                   {pand}
            ;
notexpr     : NOT notexpr                           {exprnot}
            | cmpexpr
            ;
cmpexpr     : cmpexpr relop asexpr                  {exprcond}
            | asexpr
            ;
/* expr AS type (conversion), TRYAS (strict), IS (type test); &type for a reference; T[] for an
   array type, each further [] of a jagged one added by expas5. */
asexpr      : asexpr askw typename                  {expas1}
            | asexpr askw CAT typename              {expas2}
            | asexpr askw typename LBRA commas RBRA {expas3}
            | asexpr askw CAT typename LBRA commas RBRA   {expas4}
            | asexpr LBRA commas RBRA               {expas5}
            | catexpr
            ;
askw        : AS | TRYAS | IS
            ;
relop       : EQ | LT | GT | NE | LE | GE | AEQ
            | LT GT                                 {cond}
            | LT EQ                                 {cond}
            | GT EQ                                 {cond}
            | EQ LT                                 {cond}
            | EQ GT                                 {cond}
            | NOT EQ                                {cond}
            | NOT LT                                {cond}
            | NOT GT                                {cond}
            ;
catexpr     : catexpr CAT addexpr                   {exprcat}
            | addexpr
            ;
addexpr     : addexpr PLUS mulexpr                  {exprari}
            | addexpr MINUS mulexpr                 {exprari}
            | mulexpr
            ;
mulexpr     : mulexpr MUL powexpr                   {exprari}
            | mulexpr DIV powexpr                   {exprari}
            | mulexpr MOD powexpr                   {exprari}
            | powexpr
            ;
powexpr     : powexpr POW unexpr                    {exprari}
            | unexpr
            ;
unexpr      : MINUS unexpr                          {exprsign}
            | PLUS unexpr                           {exprsign}
            | prim
            ;
prim        : INT                                   {primint}
            | REAL                                  {primreal}
            | DECIMAL                               {primdec}
            | STR                                   {primstr}
            | PICT                                  {param1}
            | TRUE                                  {primtrue}
            | FALSE                                 {primfalse}
            | LPAR expr RPAR                        {primpar}
            | LPAR expr RPAR LPAR exprs RPAR        {primcall1}
            | LPAR expr RPAR LBRA exprs RBRA        {name5}
            | name
            | newfull                               {expnew1}
            | newarr                                {expnew2}
            | DEFAULTOF LPAR typename RPAR          {defaultof}
            | TYPEOF partype                        {exptypeof1}
            | TYPEOF LPAR partype RPAR              {exptypeof2}
            ;
newfull     : newkw typename arglist                {newtype1}
            | newkw CAT typename arglist            {newtype2}
            ;
newarr      : newkw typename LBRA commas RBRA       {newarray0}
            | newkw CAT typename LBRA commas RBRA   {newarray0}
            | newkw typename LBRA exprs RBRA        {newarray0}
            | newkw CAT typename LBRA exprs RBRA    {newarray0}
            | newkw LBRA exprs RBRA                 {newarray0}
            | newarr LBRA commas RBRA               {newarray1}
            | newarr initlist
            ;
/* NEW T[] and NEW T[,] take commas (counted in m_iCommas; the reduce/reduce conflict with an
   empty size list goes to them), NEW T[n, m] its sizes. NEW T[] {a, b, {c, d}}: newlist0 opens
   a list at its brace, newlist closes the outer one and hands it to the NEW, newlist1 closes a
   nested one */
initlist    : listopen initems RCURL                {newlist}
            ;
sublist     : listopen initems RCURL                {newlist1}
            ;
listopen    : LCURL                                 {newlist0}
            ;
initems     : %empty
            | initem
            | initems COMMA initem
            ;
initem      : expr
            | sublist
            ;
newkw       : NEW                                   {new0}
            ;
name        : gtype                                 {sid}
            | name DOT gtype                        {bsid}
            | name LPAR exprs RPAR                  {primcall}
            | name LBRA exprs RBRA                  {name2}
            | name LPAR exprs RPAR LBRA exprs RBRA  {name3}
            | name LBRA exprs RBRA LPAR exprs RPAR  {name4}
            | name propbody                         {cpropr}
            ;
/* property access: control{PROP:x[, index]} */
propbody    : LCURL exprs RCURL                     {sprops}
            ;

/* ---- PRAGMA, report/window containers, modules (misc) ---- */

/* PRAGMA('text'): pragma re-reads the text as source in PRAGMA mode, after the line break that
   follows (so the PRAGMA is a line of its own and its text is the next one). There only LINE
   stays a word: LINE (line0) lets the line actions run; LINE(DEFAULT) / LINE(HIDDEN) (line1),
   LINE(n) (line2) and LINE(n, file), whose comma and last parenthesis pragma turned into quotes
   (line3), set the line mapping of the source that follows. Any other text is reported once as
   an unknown pragma by CAnalyzer.Process, which drops it. */
pragma      : PRAGMA LPAR STR RPAR                  {pragma}
            ;
pragmaline  : linekw LPAR ID RPAR                   {line1}
            | linekw LPAR INT RPAR                  {line2}
            | linekw LPAR INT STR                   {line3}
            ;
linekw      : LINE                                  {line0}
            ;

/* [label] REPORT: report0 at the word (the report designer's cursor check). A GROUP or OPTION
   in a band: rcid makes the container at its word, rptctrl0 gives it the arguments, groupend
   at END closes it. */
rptkw       : REPORT                                {report0}
            ;
rptcnt      : label rcntkw arglist                  {rptctrl0}
            ;
rcntkw      : GROUP                                 {rcid}
            | OPTION                                {rcid}
            ;

/* A MODULE outside a MAP: module2 gives it its prototypes, moduledecl puts it in a MAP of its
   own and reports the missing MAP. */
modblock    : module1 mapitems                      {module2}
            ;

/* ---- generic classes and their constraints, name OF type, NEW(type), CONST array
   parameters, enum headers ---- */

/* Name CLASS<T, U>(Base) WHERE(T = Type, NEW) WHERE(U = CLASS): genrcargs1 makes the generic
   type below the class (the basetype actions turn its arguments into the class's generic
   parameters). The lexer gives WHERE there as an identifier (profile words are identifiers);
   where0 reads the clause in profile mode, constraint leaves it. In a clause each constraint
   reads the parameter name two tokens down (the name, or the list that starts with it):
   cnstype2 takes a type (NEW, CLASS and STRUCT as words set flags), cnstype1 the NEW keyword
   (dropping the creation new0 opened). */
gclasskw    : label clsword _LT_ gargs _GT_         {genrcargs1}
            ;
wheres      : %empty
            | wheres wherecl
            ;
wherecl     : wherekw LPAR cnslist RPAR             {constraint}
            ;
wherekw     : ID                                    {where0}
            ;
cnslist     : ID EQ cnstype                         {cnstypes0}
            | cnslist COMMA cnstype                 {cnstypes1}
            ;
cnstype     : typename                              {cnstype2}
            | newkw                                 {cnstype1}
            ;
/* Name<T> PROCEDURE(...) WHERE(...)[, attributes] (a method; a definition is Class.Name<T> or
   Class<T>.Name<U> PROCEDURE through genopt): procdecl1 makes the generic type's arguments the
   prototype's generic parameters; its WHERE clauses follow the parameters. */
protohead   : gslabel PROCEDURE LPAR                {procdecl1}
            | gslabel FUNCTION LPAR                 {procdecl1}
            ;
gslabel     : SLABEL _LT_ gargs _GT_                {genrcargs1}
            ;
protoend    : protoparams wherecls
            | protoparams wherecls protoattrs
            ;
wherecls    : wherecl
            | wherecls wherecl
            ;

/* name OF type[(args)] / name OF &type[(args)] in code: declares the variable in the procedure
   (nameof1, nameof3) and reads it as a name; name OF type[] / name OF &type[] declares an array
   reference (nameof2, nameof4), each further [] adds an extent (nameof2_). */
name        : ID OF typename arglist                {nameof1}
            | ID OF CAT typename arglist            {nameof3}
            | nameofarr
            ;
nameofarr   : ID OF typename LBRA commas RBRA       {nameof2}
            | ID OF CAT typename LBRA commas RBRA   {nameof4}
            | nameofarr LBRA commas RBRA            {nameof2_}
            ;

/* NEW(type[(args)]) and NEW(&type[(args)]): newtype0 at the parenthesis; newtype3 / newtype4
   read the type two tokens down and the arguments above it. */
newfull     : newkw newpar typename arglist RPAR    {newtype3}
            | newkw newpar CAT typename arglist RPAR   {newtype4}
            ;
newpar      : LPAR                                  {newtype0}
            ;

/* [Attribute] type [name]: a parameter with .NET attributes; types2 moves the attributes above
   the bracket into the parameter, which starts at the bracket. */
param       : dnetattr partype                      {types2}
            | dnetattr namedparam                   {types2}
            ;

/* CONST *type[] and CONST &type[] parameters: an array reference, the second a reference. */
partype     : CONST MUL typename LBRA commas RBRA   {vartype8}
            | CONST CAT typename LBRA commas RBRA   {vartype9}
            ;

/* ENUM[(args)][, attributes]: enum1 drops the header's arguments (the items are its only
   children); item0 closes an item made a statement (none is one here). */
enumtop     : enumhd arglist                        {enum1}
            ;
itemdecl    : enumitem                              {item0}
            ;

/* ---- queries ---- */
/* FROM x IN source [clauses] SELECT expr | GROUP expr BY expr [INTO y clauses SELECT ...]:
   from0 at FROM puts the lexer in query mode (the words from FROM to DESCENDING, GROUP and JOIN
   stay words), from takes the range variable (typeopt0; "FROM type x IN" is typeopt1, a cast)
   and the source; queryfrom opens a statement frame at the first FROM, the clauses after it
   (FROM, LET, WHERE, JOIN, ORDERBY) are gathered by selectorgroup into the SELECT or GROUP,
   querybody0 makes the body, querybody1 chains an INTO continuation, and query joins FROM and
   body. An outermost query is then written back as its method-call text with lambdas
   (source.Where([x] -> ...).Select([x] -> ...)) and read again: query turns the token after it
   into BEGIN and pushes " text;END" plus that token, queryexpr (the only action QUERY mode
   runs first) starts the text, queryend hangs the expression read on the query as its Result.
   A query nested in another one (still in query mode) is not written back. */
qexpr       : query
            | query BEGIN qexprkw expr SEMICOLON END   {queryend}
            ;
qexprkw     : %empty                                {queryexpr}
            ;
query       : queryfrom querybody                   {query}
            ;
queryfrom   : from                                  {queryfrom}
            ;
from        : fromkw qtype IN expr                  {from}
            ;
fromkw      : FROM                                  {from0}
            ;
qtype       : gtype                                 {typeopt0}
            | partype gtype                         {typeopt1}
            ;
querybody   : selorgroup                            {querybody0}
            | querybody INTO gtype selorgroup       {querybody1}
            ;
selorgroup  : qclauses selclause                    {selectorgroup}
            ;
selclause   : SELECT expr                           {selectclause}
            | GROUP expr BY expr                    {groupclause}
            ;
qclauses    : %empty
            | qclauses qclause
            ;
qclause     : from
            | LET gtype EQ expr                     {let}
            | WHERE expr                            {where}
            | JOIN qtype IN expr ON expr EQUALS expr   {joinin}
            | JOIN qtype IN expr ON expr EQUALS expr INTO gtype   {joininto}
            | ORDERBY orderings                     {orderby}
            ;
orderings   : ordering
            | orderings COMMA ordering
            ;
ordering    : expr                                  {ordering0}
            | expr ASCENDING                        {ordering1}
            | expr DESCENDING                       {ordering2}
            ;
/* a query stands where a value is assigned, passed, returned or put in parentheses */
stmt        : name asgnop qexpr                     {stmtasgn}
            | retkw qexpr                           {stmtreturn1}
            ;
exprs       : qexpr                                 {exprs1}
            | exprs COMMA qexpr                     {exprs2}
            ;
prim        : LPAR qexpr RPAR                       {primpar}
            ;
/* NEW {a, b = expr}: an anonymous object, as the written-back text of LET, of a second FROM and
   of JOIN ... INTO pairs the range variables; its class is made at name resolution from source
   text with INLINE procedure bodies (CASTNamespace.GenAnonymClass) */
newarr      : newkw initlist
            ;
/* its properties are declared "name PROPERTY, type, GETONLY, PUBLIC": dataattr0 gives each
   attribute to the property on top */
propdecl    : propdecl COMMA dataattr
            ;

/* ---- lambdas ---- */
/* [parameters] -> expr: lambda0 marks the bracket (a parameter below it is a lambda's, see
   omittype0), exprlambda takes the parameters after the bracket and the body; a parameter
   written without a type is its name. Lambdas stand where a value is assigned or passed, and
   as the body of a lambda. */
lambda      : lambdakw params RBRA LAMBDA expr      {exprlambda}
            | lambdakw params RBRA LAMBDA lambda    {exprlambda}
            ;
lambdakw    : LBRA                                  {lambda0}
            ;
stmt        : name asgnop lambda                    {stmtasgn}
            ;
exprs       : lambda                                {exprs1}
            | exprs COMMA lambda                    {exprs2}

/* ---- inline and .NET prototypes, .NET attributes, attribute arguments and properties ---- */

/* A class method's prototype followed by INLINE, its data, CODE and END: inline0 makes the
   class's procedure definition at the word (its data go in by decl1, body1 closes the CODE),
   inlineproto1 at END links the definition and the prototype. A PROPERTY or INDEXER with INLINE
   before its GETTER / SETTER: inline0 leaves it alone, inlinednetproto1 at END marks it inline.
   IFace.Method PROCEDURE(...) in a class: procdecl2 declares the method of the interface (the
   empty ifacetype makes the interface's type from the label, gtype the method's). */
member      : proto sep inlinebody
            | dnetproto sep                         {dnetprocdecl1}
            | dnetdecl sep
            | propdecl sep inlinekw sep accessors END    {inlinednetproto1}
            | indexdecl sep inlinekw sep accessors END   {inlinednetproto1}
            ;
inlinebody  : inlinekw datas bodycode END           {inlineproto1}
            ;
inlinekw    : INLINE                                {inline0}
            ;
protohead   : SLABEL ifacetype DOT gtype PROCEDURE LPAR    {procdecl2}
            ;
ifacetype   : %empty                                {genrctype0}
            ;

/* .NET attributes: [Name], [Name(arguments)], several in one bracket or in brackets on lines of
   their own before a declaration: dnetattr0 makes each at its name, dnetattr1 takes its
   arguments (atrargs closes them), dnetattrdecl gives them to the declaration that follows
   (before a class member's prototype dnetprocdecl0 ends the profile mode at the line break,
   dnetprocdecl1 closes the member). [ASSEMBLY: Name(arguments)[, Name(arguments)]] and
   [RETURN: ...] on a line of their own: asmattr1 takes the target and the first name, asmattr0
   each further name under the target the list started with (two below it); dnetattr1 hands an
   assembly attribute to the module. */
dataline    : dnetdecl sep                          {decl1}
            | asmattr sep
            ;
dnetdecl    : dnetattrs sep datadecl                {dnetattrdecl}
            ;
dnetproto   : dnetattrs dnetsep lproto              {dnetattrdecl}
            ;
lproto      : protohead params RPAR protoend
            | protohead2 protoend
            ;
dnetsep     : sep                                   {dnetprocdecl0}
            ;
dnetattrs   : dnetattr
            | dnetattrs sep dnetattr
            ;
dnetattr    : LBRA dnetlist RBRA
            ;
dnetlist    : dnetone
            | dnetlist COMMA dnetone
            ;
dnetone     : dnethd
            | dnethd LPAR atrlist RPAR              {dnetattr1}
            ;
dnethd      : gtype                                 {dnetattr0}
            ;
atrlist     : exprs                                 {atrargs}
            ;
asmattr     : LBRA asmlist RBRA
            ;
asmlist     : asmhd LPAR atrlist RPAR               {dnetattr1}
            | asmnext LPAR atrlist RPAR             {dnetattr1}
            ;
asmhd       : ID gtype                              {asmattr1}
            ;
asmnext     : asmlist COMMA gtype                   {asmattr0}
            ;

/* A container's OLE property written as a string: ,'Name'(arguments) (dataattrs1). */
winattrs    : winattrs COMMA STR arglist            {dataattrs1}
            ;

/* Name$ is the implicit REAL variable Name$ (psid). target$?Control{PROP:x[, index]}: pseprop0
   takes the '$' off the target again (a name$ followed by a name is read so), aprops ends the
   braces, apropr makes the property access of the control in that window or report. */
pstarget    : psname                                {pseprop0}
            ;
name        : psname
            | pstarget psctl apropbody              {apropr}
            ;
psname      : name PSEP                             {psid}
            ;
psctl       : gtype                                 {sid}
            ;
apropbody   : LCURL exprs RCURL                     {aprops}
            ;
